/*
 * Holds the annotation board's shared services, which Initialize resolves from the Unity
 * container, and sends keyboard shortcuts, zoom steps, image changes and undo/redo tracking to
 * them. Unity sets DIContainer on the base class before it calls the injection method, so every
 * service property stays null until Initialize has run. StyleService is built from the resolved
 * Selection and the toolbar's tools view model, so it must be created after both.
 */
using System;
using System.Windows.Input;
using System.Windows.Media;

using BrariVo.Common;
using BrariVo.Common.UserInterface;
using BrariVo.Common.UserInterface.Tracking;
using BrariVo.UI.Viewer.History;
using BrariVo.UI.Viewer.Services;
using BrariVo.UI.Viewer.Shapes;
using BrariVo.UI.Viewer.Tools;

using GalaSoft.MvvmLight.Command;

using Unity;

using System.Windows;
using System.Threading.Tasks;

namespace BrariVo.UI.Viewer.ViewModels {
    public class AnnotateBoardViewModel : BaseViewModel {
        #region Properties

        private ITrackingService _tracking;

        #region ToolbarVM Property

        /// <summary>
        /// Each constant names the property passed to Set, which stores the value and raises
        /// PropertyChanged only when the value differs.
        /// </summary>
        private const string ToolbarVM_Property = "ToolbarVM";

        ToolbarViewModel _ToolbarVM;
        public ToolbarViewModel ToolbarVM {
            get { return _ToolbarVM; }
            set { Set(ToolbarVM_Property, ref _ToolbarVM, value); }
        }

        #endregion

        #region Selection Property

        private const string Selection_Property = "Selection";

        ISelectionService _Selection;
        public ISelectionService Selection {
            get { return _Selection; }
            set { Set(Selection_Property, ref _Selection, value); }
        }

        #endregion

        #region Scale Property

        private const string Scale_Property = "Scale";

        IScaleService _Scale;
        public IScaleService Scale {
            get { return _Scale; }
            set { Set(Scale_Property, ref _Scale, value); }
        }

        #endregion

        #region History Property

        private const string History_Property = "History";

        IHistoryCore _History;
        public IHistoryCore History {
            get { return _History; }
            set { Set(History_Property, ref _History, value); }
        }

        #endregion

        #region StyleService Property

        private const string StyleService_Property = "StyleService";

        StyleService _StyleService;
        public StyleService StyleService {
            get { return _StyleService; }
            set { Set(StyleService_Property, ref _StyleService, value); }
        }

        #endregion


        #region MainImage Property

        private const string MainImage_Property = "MainImage";

        ImageSource _MainImage;

        public ImageSource MainImage {
            get { return _MainImage; }
            set { Set(MainImage_Property, ref _MainImage, value); }
        }

        #endregion

        #region IsShortcutEnabled Property

        private const string IsShortcutEnabled_Property = "IsShortcutEnabled";

        /// <summary>
        /// Starts true, so shortcuts work until something turns them off; while false, HandleKeyUp
        /// ignores every key, including the toolbar's.
        /// </summary>
        private bool _IsShortcutEnabled = true;

        public bool IsShortcutEnabled {
            get { return _IsShortcutEnabled; }
            set { Set(IsShortcutEnabled_Property, ref _IsShortcutEnabled, value); }
        }

        #endregion

        #endregion

        #region Events

        public event EventHandler<ImageSource> MainImageLoaded;
        /// <summary>
        /// Forwards handlers straight to the scale service, so they can only be attached after
        /// Initialize has assigned Scale.
        /// </summary>
        public event EventHandler<OldNewEventArgs<double, double>> ScaleChanged {
            add => Scale.Changed += value;
            remove => Scale.Changed -= value;
        }

        #endregion

        #region Initializing

        [InjectionMethod]
        public void Initialize() {

            ToolbarVM = DIContainer.Resolve<ToolbarViewModel>();
            Selection = DIContainer.Resolve<ISelectionService>();
            Scale = DIContainer.Resolve<IScaleService>();
            History = DIContainer.Resolve<IHistoryCore>();
            _tracking = DIContainer.Resolve<ITrackingService>();

            StyleService = new StyleService(DIContainer, Selection, ToolbarVM.ToolsVM);
            StyleService.Initialize();
        }

        #endregion


        #region Functions


        public void HandleKeyUp(KeyEventArgs e) {
            if (IsShortcutEnabled) {
                ToolbarVM.HandleKeyUp(e);

                // Delete and Backspace both remove the current selection; the removal is reported
                // to tracking first, then the shape deletes itself.
                if (e.Key == Key.Delete || e.Key == Key.Back)
                    if (Selection.CurrentSelection != null) {
                        _tracking.AnnotationsRemove(CampaignMedium.Application);
                        Selection.CurrentSelection.Delete();
                    }

                // Escape only clears the selection and deletes nothing.
                if (e.Key == Key.Escape)
                    Selection.CurrentSelection = null;

                // Return confirms a crop only when the crop tool is active and something is
                // selected, and it then treats the selection as a CropShape.
                if (e.Key == Key.Return && ToolbarVM.ToolsVM.SelectedTool.Key == ToolKey.Crop && Selection.CurrentSelection != null) {
                    ((CropShape)Selection.CurrentSelection).CropSelection();
                }
            }
        }

        public void ZoomOut() {
            // Each step changes the scale by a fixed 0.25, so 1.0 becomes 0.75 here and 1.25 in
            // ZoomIn.
            Scale.Current -= 0.25;
        }
        public void ZoomIn() {
            Scale.Current += 0.25;
        }

        /// <summary>
        /// Only raises MainImageLoaded and does not assign MainImage, so listeners decide what to
        /// do with the image.
        /// </summary>
        public void ChangeMainImage(ImageSource bitmapImage) {
            MainImageLoaded?.Invoke(this, bitmapImage);
        }

        /// <summary>
        /// Only reports the undo to tracking and does not touch History; callers may await the
        /// returned task.
        /// </summary>
        public Task TrackUndo(CampaignMedium medium) {
            return _tracking.AnnotationsUndo(medium);
        }

        public Task TrackRedo(CampaignMedium medium) {
            return _tracking.AnnotationsRedo(medium);
        }
        #endregion
    }
}
