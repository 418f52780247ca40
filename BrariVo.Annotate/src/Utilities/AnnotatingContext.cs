/*
 * Bundles the services and visuals a drawing session needs, so tools and shapes take one object
 * instead of many arguments. The constructor stores the given parts and builds its own overlay
 * service from the board and the shape container. Replacing Board or Container later does not
 * rebuild Overlay.
 */
using BrariVo.Annotate.Controls;
using BrariVo.Annotate.Services;
using Microsoft.Practices.Unity;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace BrariVo.Annotate.Utilities
{
    public class AnnotatingContext
    {

        public AnnotatingContext(IUnityContainer diContainer, ShapeContainer container, DrawingBoard board, Image image, IScaleService scaleService, StyleService styleService)
        {
            DiContainer = diContainer;
            Container = container;
            Board = board;
            MainImage = image;
            Scale = scaleService;
            StyleService = styleService;
            Overlay = new BoardOverlayService(board, container);
        }

        public IScaleService Scale
        {
            get; set;
        }

        public ShapeContainer Container
        {
            get; set;
        }

        public Image MainImage
        {
            get; set;
        }

        public DrawingBoard Board
        {
            get; set;
        }

        public StyleService StyleService
        {
            get;set;
        }

        public IUnityContainer DiContainer
        {
            get;set;
        }

        public BoardOverlayService Overlay
        {
            get;set;
        }

        /// <summary>
        /// Reads the main image's source resolution. This throws when the source is not a
        /// BitmapSource, and also when MainImage or its Source is null.
        /// </summary>
        public double DpiX
        {
            get
            {
                return ((BitmapSource)MainImage.Source).DpiX;
            }
        }

        public double DpiY
        {
            get { return ((BitmapSource)MainImage.Source).DpiY; }
        }
    }
}
