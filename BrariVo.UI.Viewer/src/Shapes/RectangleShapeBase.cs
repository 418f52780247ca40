/*
 * Base for rectangular shapes, giving them a rectangle resizer and decorator and adding fill brush
 * and fill opacity properties.
 */
using System.Windows;
using System.Windows.Media;
using BrariVo.UI.Viewer.Decorators;
using BrariVo.UI.Viewer.Resizers;
using BrariVo.UI.Viewer.Utilities;

namespace BrariVo.UI.Viewer.Shapes
{
	public abstract class RectangleShapeBase : ShapeBox
	{
		public RectangleShapeBase( AnnotatingContext context ) : base( context )
		{
		}

		/// <summary>
		/// Each access to Resizer or Decorator creates a new instance.
		/// </summary>
		public override ResizerBase Resizer => new RectangleResizer( this );

		public override DecoratorBase Decorator => new RectangleDecorator( this );

		/// <summary>
		/// FillBrush defaults to Transparent, so the area stays see-through until a brush is set.
		/// </summary>
		public static readonly DependencyProperty FillBrushProperty =
			DependencyProperty.Register( "FillBrush", typeof( Brush ), typeof( RectangleShapeBase ), new PropertyMetadata( Brushes.Transparent ) );

		public Brush FillBrush
		{
			get => (Brush)GetValue( FillBrushProperty );
			set => SetValue( FillBrushProperty, value );
		}

		/// <summary>
		/// FillOpacity defaults to 0.5, which is half opacity.
		/// </summary>
		public static readonly DependencyProperty FillOpacityProperty =
			DependencyProperty.Register( "FillOpacity", typeof( double ), typeof( RectangleShape ), new PropertyMetadata( 0.5d ) );

		public double FillOpacity
		{
			get => (double)GetValue( FillOpacityProperty );
			set => SetValue( FillOpacityProperty, value );
		}
	}
}
