/*
 * Draws a straight line as a rounded bar whose height follows the line thickness and whose fill
 * follows the line brush. The shape rotates about its left-middle point, so turning it pivots the
 * line around its start.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using BrariVo.UI.Viewer.Tools;
using BrariVo.UI.Viewer.Utilities;

namespace BrariVo.UI.Viewer.Shapes
{
	public class LineShape : LineShapeBase
	{
		public LineShape( AnnotatingContext context ) : base( context )
		{
		}

		public override ToolKey Key => ToolKey.Line;

		public override void Initialize()
		{
			Grid root = new Grid();

			root.ColumnDefinitions.Add( new ColumnDefinition() );

			Border border = new Border()
			{
				VerticalAlignment = VerticalAlignment.Stretch,
				HorizontalAlignment = HorizontalAlignment.Stretch,
				CornerRadius = new CornerRadius( 2 )
			};

			root.Children.Add( border );

			root.Effect = GetDefaultEffect();

			ApplyStyleBinding( LineBrushProperty, border, Border.BackgroundProperty );
			ApplyStyleBinding( LineThicknessProperty, border, Border.HeightProperty );

			RenderTransformOrigin = new Point( 0, 0.5 );
			// The rotation starts at zero degrees.
			RenderTransform = new RotateTransform();

			Content = root;
		}
	}
}
