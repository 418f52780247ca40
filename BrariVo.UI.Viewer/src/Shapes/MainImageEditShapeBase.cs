/*
 * Base for overlays on the main image that cannot be moved or resized, drawn as a dashed gray
 * outline. Its helpers convert rectangles to whole pixels, clip or merge an area with the image
 * bounds, and translate points between board and main image coordinates.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using BrariVo.UI.Viewer.Resizers;
using BrariVo.UI.Viewer.Utilities;

namespace BrariVo.UI.Viewer.Shapes
{
	public abstract class MainImageEditShapeBase : RectangleShapeBase
	{
		public MainImageEditShapeBase( AnnotatingContext context ) : base( context )
		{
			IsResizable = false;
			IsDraggable = false;
		}

		protected Grid _root;
		protected Rectangle _border;

		public override void Initialize()
		{
			_root = new Grid();

			_border = new Rectangle()
			{
				HorizontalAlignment = HorizontalAlignment.Stretch,
				VerticalAlignment = VerticalAlignment.Stretch,
			};

			_border.StrokeDashArray.Add( 5 );
			_border.Stroke = new SolidColorBrush( Color.FromRgb( 171, 171, 171 ) );
			_border.StrokeThickness = 1;

			_root.Children.Add( _border );

			Content = _root;
		}

		protected Int32Rect ToInt32Rect( Rect rect )
		{
			// Each value is floored separately, so (2.7, 3.2, 10.9, 5.5) becomes (2, 3, 10, 5).
			return new Int32Rect(
				(int) Math.Floor( rect.X ),
				(int) Math.Floor( rect.Y ),
				(int) Math.Floor( rect.Width ),
				(int) Math.Floor( rect.Height )
			);
		}

		protected Rect GetCropArea( Point position, Rect size, double imageWidth, double imageHeight )
		{
			Rect a = new Rect( position.X, position.Y, size.Width, size.Height );
			Rect b = new Rect( 0, 0, imageWidth, imageHeight );
			// Returns Rect.Empty when the area lies wholly outside the image.
			return Rect.Intersect( a, b );
		}

		protected Rect GetCropResult( Point position, Rect size, double imageWidth, double imageHeight )
		{
			Rect a = new Rect( position.X, position.Y, size.Width, size.Height );
			Rect b = new Rect( 0, 0, imageWidth, imageHeight );
			// The union is the smallest rectangle covering both, e.g. position (-10, 0) with size
			// 50 by 20 and a 100 by 80 image gives (-10, 0, 110, 80).
			return Rect.Union( a, b );
		}

		protected Rect GetCropArea( Point position, Rect size, Image bitmap )
		{
			ImageSource source = bitmap.Source;

			Point sourcePoint = new Point
			(
				Canvas.GetLeft( bitmap ),
				Canvas.GetTop( bitmap )
			);

			Rect a = new Rect( position.X, position.Y, size.Width, size.Height );
			// The image's bounds come from its canvas position and the size of its source.
			Rect b = new Rect( sourcePoint.X, sourcePoint.Y, source.Width, source.Height );
			return Rect.Intersect( a, b );
		}

		protected Point ToBoardCords( Point point )
		{
			return Context.MainImage.TranslatePoint( point, Board );
		}

		protected Point ToMainImageCoords( Point point )
		{
			return Board.TranslatePoint( point, Context.MainImage );
		}
	}
}
