using System.Windows.Controls;
using System.Windows.Media.Imaging;
using BrariVo.UI.Viewer.Controls;
using BrariVo.UI.Viewer.Services;
using Unity;

namespace BrariVo.UI.Viewer.Utilities
{
    /*
        The goal of this class was to have one anchor point that provides access to all the sub-elements commonly used.
        It should be relevant in cases where one might need to create new behaviours for the annotating screen.
     */
    public class AnnotatingContext
    {
        /// <summary>
        /// Overlay is built from the board and container passed here. Reassigning Board or
        /// Container later does not rebuild it.
        /// </summary>
        public AnnotatingContext(IUnityContainer diContainer, ShapeContainer container, DrawingBoard board, Image image, IScaleService scaleService, StyleService styleService)
        {
            this.DiContainer = diContainer;
            this.Container = container;
            this.Board = board;
            this.MainImage = image;
            this.Scale = scaleService;
            this.StyleService = styleService;
            this.Overlay = new BoardOverlayService(board, container);
        }


        #region Properties

        public IScaleService Scale { get; set; }

        public ShapeContainer Container { get; set; }

        public Image MainImage { get; set; }

        public bool IsMainImageCropped { get; set; }
        public bool IsMainImagePixelated { get; set; }

        public DrawingBoard Board { get; set; }

        public StyleService StyleService { get; set; }

        public IUnityContainer DiContainer { get; set; }

        public BoardOverlayService Overlay { get; set; }


        #endregion

        /// <summary>
        /// MainImage.Source must be a BitmapSource. Any other ImageSource makes this cast throw.
        /// </summary>
        public double DpiX
        {
            get
            {
                return ((BitmapSource)this.MainImage.Source).DpiX;
            }
        }

        public double DpiY
        {
            get
            {
                return ((BitmapSource) this.MainImage.Source).DpiY;
            }
        }
    }
}
