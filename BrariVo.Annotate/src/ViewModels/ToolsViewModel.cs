/*
 * Owns the annotation tools: it fills Tools from the tool factory, selects the first one, and
 * keeps SelectedTool, the fill flag, the property filter and ToolChanged listeners in step. Tool
 * picks made through the UI or by shortcut key are reported to tracking with different campaign
 * media. CreateShape builds a shape with the selected tool and applies the visible style
 * properties. Ctrl+Z and Ctrl+Y report, then run, undo and redo on the history.
 */
using BrariVo.Annotate.Shapes;
using BrariVo.Annotate.Tools;
using BrariVo.Annotate.Utilities;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using GalaSoft.MvvmLight.CommandWpf;
using BrariVo.Annotate.Styles;
using System.ComponentModel;
using BrariVo.Annotate.Services;
using Microsoft.Practices.Unity;
using BrariVo.Common.UserInterface.Tracking;
using BrariVo.Common.UserInterface;
using BrariVo.Annotate.History;

namespace BrariVo.Annotate.ViewModels
{
  public class ToolsViewModel : BaseViewModel
  {
    ITrackingService _trackingService;
    IToolFactory _toolFactory;
    IHistoryCore _history;

    #region SelectedTool
    const string SelectedTool_Property = nameof(SelectedTool);
    ITool<ShapeBox> _SelectedTool;
    #endregion SelectedTool

    #region SelectedToolFromUI
    const string SelectedToolFromUI_Property = nameof(SelectedToolFromUI);
    #endregion SelectedToolFromUI

    #region PropsVM
    const string PropsVM_Property = nameof(PropsVM);
    ToolPropertiesViewModel _PropsVM;
    #endregion PropsVM

    #region Style
    const string Style_Property = nameof(Style);
    ShapeStyle _Style;
    #endregion Style

    #region Tools
    const string Tools_Property = nameof(Tools);
    ObservableCollection<ITool<ShapeBox>> _Tools;
    #endregion Tools

    #region Events
    public event EventHandler<OldNewEventArgs<ITool<ShapeBox>, ITool<ShapeBox>>> ToolChanged;


    #endregion Events

    #region IsFillEnabled
    const string IsFillEnabled_Property = nameof(IsFillEnabled);
    #endregion IsFillEnabled

    #region Initialization
    /// <summary>
    /// PropsVM has to be resolved before CreateTools, because selecting the first tool calls
    /// PropsVM.Refresh. IsFillEnabled is reset afterwards, which overrides whatever the setter
    /// chose for the first tool.
    /// </summary>
    [InjectionMethod]
    public void Initialize()
    {
      _trackingService = DIContainer.Resolve<ITrackingService>();
      _toolFactory = DIContainer.Resolve<IToolFactory>();
      PropsVM = DIContainer.Resolve<ToolPropertiesViewModel>();
      _history = DIContainer.Resolve<IHistoryCore>();
      CreateTools();
      IsFillEnabled = false;
    }
    #endregion Initialization

    #region SelectedTool
    public ITool<ShapeBox> SelectedTool
    {
      get
      {
        return _SelectedTool;
      }
      set
      {
        var oldValue = _SelectedTool;
        // Set returns true only on a real change. Fill is then enabled only when the exact runtime
        // type is RectangleTool or CircleTool, so a subclass of either leaves it off.
        if (Set(SelectedTool_Property, ref _SelectedTool, value))
        {
          var oldNewArguments = new OldNewEventArgs<ITool<ShapeBox>, ITool<ShapeBox>>(oldValue, _SelectedTool);
          ToolChanged?.Invoke(this, oldNewArguments);
          PropsVM.Refresh();
          if (value.GetType().Equals(typeof(RectangleTool)) || value.GetType().Equals(typeof(CircleTool)))
          {
            IsFillEnabled = true;
          }
          else
          {
            IsFillEnabled = false;
          }
        }
        // Raised on every assignment, changed or not, so a UI selector bound to SelectedToolFromUI
        // is pushed back to the actual tool.
        RaisePropertyChanged(SelectedToolFromUI_Property);
      }
    }
    #endregion SelectedTool

    #region SelectedToolFromUI

    public ITool<ShapeBox> SelectedToolFromUI
    {
      get { return SelectedTool; }
      set
      {
        if(value == null)
        {
          // A cleared UI selection keeps the current tool and pushes it back to the selector.
          RaisePropertyChanged(SelectedToolFromUI_Property);
        }
        else if(SelectedTool!=value)
        {
          // Only a different tool is applied, and it is tracked as a non-shortcut change.
          SelectedTool = value;
          TrackToolChanged(SelectedTool);
        }
      }
    }
    #endregion SelectedToolFromUI

    #region PropsVM
    public ToolPropertiesViewModel PropsVM
    {
      get
      {
        return _PropsVM;
      }
      set
      {
        Set(PropsVM_Property, ref _PropsVM, value);
      }
    }
    #endregion PropsVM

    #region Style
    public ShapeStyle Style
    {
      get
      {
        return _Style;
      }
      set
      {
        var oldValue = _Style;
        // Listening moves from the old style to the new one only on a real change; either may be
        // null, which the helpers skip.
        if (Set(Style_Property, ref _Style, value))
        {

          StopTrackChanges(oldValue);
          StartTrackChanges(_Style);
        }
      }
    }
    #endregion Style

    #region Tools
    public ObservableCollection<ITool<ShapeBox>> Tools
    {
      get
      {
        return _Tools;
      }
      set
      {
        Set(Tools_Property, ref _Tools, value);
      }
    }
    #endregion Tools

    #region IsFillEnabled
    bool _IsFillEnabled;
    public bool IsFillEnabled
    {
      get { return _IsFillEnabled; }
      set { Set(IsFillEnabled_Property, ref _IsFillEnabled, value); }
    }

    #endregion IsFillEnabled


    #region PRIVATE METHODS

    void CreateTools()
    {

      Tools = new ObservableCollection<ITool<ShapeBox>>();

      foreach (var tool in _toolFactory.GetTools())
      {
        Tools.Add(tool);
      }

      // The factory must return at least one tool, since First throws on an empty sequence. This
      // initial selection is not reported to tracking.
      SelectedTool = Tools.First();

    }

    void StartTrackChanges(ShapeStyle style)
    {
      if (style != null)
        style.StartListen();
    }
    void StopTrackChanges(ShapeStyle style)
    {
      if (style != null)
        style.StopListen();
    }

    #endregion PRIVATE METHODS

    #region API

    #region CREATES SHAPE

    public ShapeBox CreateShape(AnnotatingContext context)
    {
      ShapeBox shape = _SelectedTool.CreateShape(context);
      // Enumerating AvailableItems yields only items that pass the IsVisible filter, so hidden
      // properties are not applied. Each item must be a ShapeStyleProperty for Cast to succeed.
      shape.Decorator.Apply(PropsVM.AvailableItems.Cast<ShapeStyleProperty>());
      return shape;
    }
    #endregion CREATES SHAPE
    #endregion API

    public void HandleKeyUp(KeyEventArgs e)
    {
      // The Control check is bitwise, so Ctrl+Shift+Z still counts as undo. The return after this
      // block means a Ctrl combination never selects a tool, even when neither Z nor Y matched.
      if ((System.Windows.Input.Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
      {
        if (e.Key == Key.Z)
        {
          _trackingService.AnnotationsUndo(CampaignMedium.Editor);
          _history.Undo();
        }

        if (e.Key == Key.Y)
        {
          _trackingService.AnnotationsRedo(CampaignMedium.Editor);
          _history.Redo();
        }
        return;
      }
      // Skip shift as well
      if (System.Windows.Input.Keyboard.Modifiers != ModifierKeys.None)
        return;
      // The first tool whose Shortcut matches wins. Pressing the key of the already selected tool
      // still records a tracking event, and e.Handled is set only when a tool matched.
      var tool = Tools.FirstOrDefault(x => x.Shortcut == e.Key);
      if (tool != null)
      {
        SelectedTool = tool;
        TrackToolChanged(SelectedTool,true);
        e.Handled = true;
      }
    }

    private void TrackToolChanged(ITool<ShapeBox> selectedTool, bool isShortcut = false)
    {
      // Shortcut picks are reported with CampaignMedium.Editor and UI picks with
      // CampaignMedium.Wildcard.
      _trackingService.AnnotationToolChanged(selectedTool.TrackingEventName, isShortcut? CampaignMedium.Editor : CampaignMedium.Wildcard);
    }
  }
}
