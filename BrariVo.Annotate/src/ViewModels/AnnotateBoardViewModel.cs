/*
 * Acts as the annotation board's root view model. After Unity injects DIContainer, it resolves the
 * toolbar, selection, scale, history and tracking services, then builds a StyleService over the
 * selection and the toolbar's tools. Key releases come in through HandleKeyUp, which hands the key
 * to the toolbar first and then applies board-level keys to the current selection. Zoom and image
 * changes go through the scale service and MainImage, while TrackUndo and TrackRedo only report to
 * tracking.
 */
using System;
using System.Windows.Input;
using System.Windows.Media;
using BrariVo.Annotate.Services;
using BrariVo.Annotate.Tools;
using Microsoft.Practices.Unity;
using BrariVo.Annotate.History;
using System.Threading.Tasks;
using BrariVo.Common.UserInterface.Tracking;
using BrariVo.Common.UserInterface;

namespace BrariVo.Annotate.ViewModels
{
  public class AnnotateBoardViewModel : BaseViewModel
  {
    #region ToolbarVM
    const string ToolbarVM_Property = nameof(ToolbarVM);
    private ITrackingService _tracking;
    ToolbarViewModel _ToolbarVM;
    #endregion ToolbarVM

    #region Selection
    const string Selection_Property = nameof(Selection);
    ISelectionService _Selection;
    #endregion Selection

    #region Scale
    const string Scale_Property = nameof(Scale);
    IScaleService _Scale;
    #endregion Scale

    #region History
    const string History_Property = nameof(History);
    IHistoryCore _History;
    #endregion History

    #region StyleService
    const string StyleService_Property = nameof(StyleService);
    StyleService _StyleService;
    #endregion StyleService

    #region MainImage
    const string MainImage_Property = nameof(MainImage);
    ImageSource _MainImage;
    #endregion MainImage

    public event EventHandler<ImageSource> MainImageLoaded;

    /// <summary>
    /// Subscriptions are forwarded straight to the scale service. Handlers can only be added after
    /// Initialize has set Scale, because Scale is null before that.
    /// </summary>
    public event EventHandler<OldNewEventArgs<double, double>> ScaleChanged
    {
      add
      {
        Scale.Changed += value;
      }
      remove
      {
        Scale.Changed -= value;
      }
    }


    #region IsShortcutEnabled
    const string IsShortcutEnabled_Property = nameof(IsShortcutEnabled);
    bool _IsShortcutEnabled = true;
    #endregion IsShortcutEnabled
    #region Initialization
    /// <summary>
    /// Unity calls this after building the object and injecting DIContainer. ToolbarVM and
    /// Selection must be resolved before the StyleService is built, because its constructor takes
    /// Selection and ToolbarVM.ToolsVM.
    /// </summary>
    [InjectionMethod]
    public void Initialize()
    {
      ToolbarVM = DIContainer.Resolve<ToolbarViewModel>();
      Selection = DIContainer.Resolve<ISelectionService>();
      Scale = DIContainer.Resolve<IScaleService>();
      History = DIContainer.Resolve<IHistoryCore>();
      _tracking = DIContainer.Resolve<ITrackingService>();
      StyleService = new StyleService(DIContainer, Selection, ToolbarVM.ToolsVM);
      StyleService.Initialize();
    }
    #endregion Initialization

    #region ToolbarVM
    public ToolbarViewModel ToolbarVM
    {
      get
      {
        return _ToolbarVM;
      }
      set
      {
        Set(ToolbarVM_Property, ref _ToolbarVM, value);
      }
    }
    #endregion ToolbarVM

    #region Selection

    public ISelectionService Selection
    {
      get
      {
        return _Selection;
      }
      set
      {
        Set(Selection_Property, ref _Selection, value);
      }
    }
    #endregion Selection

    #region Scale
    public IScaleService Scale
    {
      get
      {
        return _Scale;
      }
      set
      {
        Set(Scale_Property, ref _Scale, value);
      }
    }
    #endregion Scale

    #region History
    public IHistoryCore History
    {
      get
      {
        return _History;
      }
      set
      {
        Set(History_Property, ref _History, value);
      }
    }
    #endregion History

    #region StyleService
    public StyleService StyleService
    {
      get
      {
        return _StyleService;
      }
      set
      {
        Set(StyleService_Property, ref _StyleService, value);
      }
    }
    #endregion StyleService

    #region MainImage
    public ImageSource MainImage
    {
      get
      {
        return _MainImage;
      }
      set
      {
        Set(MainImage_Property, ref _MainImage, value);
      }
    }


    #endregion MainImage

    #region IsShortcutEnabled

    public bool IsShortcutEnabled
    {
      get { return _IsShortcutEnabled; }
      set { Set(IsShortcutEnabled_Property, ref _IsShortcutEnabled, value); }
    }



    #endregion IsShortcutEnabled

    /// <summary>
    /// Does nothing while IsShortcutEnabled is false. The toolbar sees the key first, and e.Handled
    /// is not checked afterwards, so Delete, Backspace, Escape and Return still reach the board
    /// logic below.
    /// </summary>
    public void HandleKeyUp(KeyEventArgs e)
    {
      if (IsShortcutEnabled)
      {
        ToolbarVM.HandleKeyUp(e);

        if (e.Key == Key.Delete || e.Key == Key.Back)
        {
          if (Selection.CurrentSelection != null)
          {
            // The removal is reported before Delete runs, and only when something is selected.
            _tracking.AnnotationsRemove(CampaignMedium.Editor);
            Selection.CurrentSelection.Delete();
          }
        }

        if (e.Key == Key.Escape)
        {
          Selection.CurrentSelection = null;
        }

        // Return only acts while the crop tool is selected, and the current selection is then
        // treated as a CropShape.
        if (e.Key == Key.Return && ToolbarVM.ToolsVM.SelectedTool.Key == ToolKey.Crop)
        {
          if(Selection.CurrentSelection!=null)
            ((Shapes.CropShape)Selection.CurrentSelection).CropSelection();
        }
      }
    }

    /// <summary>
    /// Moves Scale.Current by one step in either direction; no bounds are checked here.
    /// </summary>
    public void ZoomOut()
    {
      Scale.Current--;
    }

    public void ZoomIn()
    {
      Scale.Current++;
    }

    /// <summary>
    /// MainImageLoaded fires even when the same image is passed again, although Set then raises no
    /// PropertyChanged.
    /// </summary>
    public void ChangeMainImage(ImageSource bitmapImage)
    {
      MainImage = bitmapImage;
      MainImageLoaded?.Invoke(this, bitmapImage);
    }

    /// <summary>
    /// Only reports to tracking; the caller still has to run History.Undo or History.Redo itself.
    /// </summary>
    public Task TrackUndo(CampaignMedium medium)
    {
      return _tracking.AnnotationsUndo(medium);
    }
    public Task TrackRedo(CampaignMedium medium)
    {
      return _tracking.AnnotationsRedo(medium);
    }
  }
}
