/*
 * Draws a rectangle annotation as a stretched border with slightly rounded corners. It binds the
 * fill, outline brush and outline thickness to the shape's style properties and applies the
 * default effect.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using BrariVo.UI.Viewer.Decorators;
using BrariVo.UI.Viewer.Resizers;
using BrariVo.UI.Viewer.Tools;
using BrariVo.UI.Viewer.Utilities;

namespace BrariVo.UI.Viewer.Shapes
{
	public class RectangleShape : RectangleShapeBase
	{
		public RectangleShape( AnnotatingContext context ) : base( context )
		{
		}

		public override ToolKey Key => ToolKey.Rectangle;

		public override void Initialize()
		{
			Grid root = new Grid();

			Border border = new Border()
			{
				HorizontalAlignment = HorizontalAlignment.Stretch,
				VerticalAlignment = VerticalAlignment.Stretch,
				CornerRadius = new System.Windows.CornerRadius( 2, 2, 2, 2 )
			};

			// The fill is bound to FillBrush, which defaults to transparent, so unless a brush is
			// set a new rectangle shows only its outline.
			ApplyStyleBinding( FillBrushProperty, border, Border.BackgroundProperty );
			ApplyStyleBinding( LineBrushProperty, border, Border.BorderBrushProperty );
			ApplyStyleBinding( LineThicknessProperty, border, Border.BorderThicknessProperty );

			root.Children.Add( border );

			root.Effect = GetDefaultEffect();

			Content = root;
		}
	}
}
