/*
 * Base for line shapes, supplying a LineResizer that is created anew on each access.
 */
using BrariVo.UI.Viewer.Resizers;
using BrariVo.UI.Viewer.Utilities;

namespace BrariVo.UI.Viewer.Shapes
{
	public abstract class LineShapeBase : ShapeBox
	{
		public LineShapeBase( AnnotatingContext context ) : base( context )
		{
		}

		public override ResizerBase Resizer => new LineResizer( this );
	}
}
