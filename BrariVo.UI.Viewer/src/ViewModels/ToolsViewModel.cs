/*
 * Holds the list of annotation tools, the selected tool and its style properties, and turns key
 * presses into undo, redo and tool switches. Initialize resolves the tracking service, the tool
 * factory, the properties view model and the history from the Unity container, then fills the tool
 * list and selects the first tool. Selecting a tool raises ToolChanged, refreshes the properties
 * view and sets IsFillEnabled. Picks made from the toolstrip or a shortcut are also reported to
 * tracking. CreateShape asks the selected tool for a shape and applies the current style
 * properties to it.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using BrariVo.Common.UserInterface;
using BrariVo.Common.UserInterface.Tracking;
using BrariVo.UI.Viewer.History;
using BrariVo.UI.Viewer.Services;
using BrariVo.UI.Viewer.Shapes;
using BrariVo.UI.Viewer.Styles;
using BrariVo.UI.Viewer.Tools;
using BrariVo.UI.Viewer.Utilities;
using Unity;

namespace BrariVo.UI.Viewer.ViewModels
{
    public class ToolsViewModel : BaseViewModel
    {
        private ITrackingService _trackingService;
        private IToolFactory _toolFactory;
        private IHistoryCore _history;

        #region SelectedTool

        private const string SelectedTool_Property = "SelectedTool";
        private ITool<ShapeBox> _SelectedTool;

        private const string SelectedToolFromUI_Property = "SelectedToolFromUI";
        /// <summary>
        /// Raised only when SelectedTool actually changes, carrying the previous and the new tool.
        /// </summary>
        public event EventHandler<OldNewEventArgs<ITool<ShapeBox>, ITool<ShapeBox>>> ToolChanged;

        public ITool<ShapeBox> SelectedTool
        {
            get
            {
                return _SelectedTool;
            }
            set
            {
                var oldValue = _SelectedTool;
                // Set reports whether the value changed, and the event, the refresh and the fill
                // update run only then. Assigning the same tool again only re-notifies
                // SelectedToolFromUI.
                if (Set(SelectedTool_Property, ref _SelectedTool, value))
                {
                    this.ToolChanged?.Invoke(this, new OldNewEventArgs<ITool<ShapeBox>, ITool<ShapeBox>>(oldValue, _SelectedTool));
                    PropsVM.Refresh();
                    //The code below finds the type of tool the user has chosen and decides whether to activate the fill option or not
                    if(value.GetType().Equals(typeof(RectangleTool)) || value.GetType().Equals(typeof(CircleTool)))
                    {
                        // The type test is exact, so a subclass of RectangleTool or CircleTool
                        // leaves fill disabled.
                        IsFillEnabled = true;
                    }else
                    {
                        IsFillEnabled = false;
                    }
                }
                // Raised on every assignment, changed or not, so a selector bound to
                // SelectedToolFromUI resyncs with the current tool.
                RaisePropertyChanged(SelectedToolFromUI_Property);
            }
        }

        public ITool<ShapeBox> SelectedToolFromUI
        {
            get
            {
                return SelectedTool;
            }
            set
            {
                if (value == null)
                {
                    // A cleared UI selection keeps the current tool and pushes it back to the selector.
                    RaisePropertyChanged(SelectedToolFromUI_Property);
                }
                else if (SelectedTool != value)
                {
                    // Only a changed pick from the UI is tracked here, with the toolstrip as its
                    // source; HandleKeyUp tracks shortcuts itself.
                    SelectedTool = value;
                    TrackToolChanged(SelectedTool);
                }
            }
        }

        #endregion

        #region PropsVM

        private const string PropsVM_Property = "PropsVM";
        private ToolPropertiesViewModel _PropsVM;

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

        #endregion

        #region Style

        private const string Style_Property = "Style";
        private ShapeStyle _Style;

        public ShapeStyle Style
        {
            get
            {
                return _Style;
            }
            set
            {
                var oldValue = _Style;
                // Listening moves from the old style to the new one, and the null-conditional
                // calls make a null old or new style do nothing.
                if (Set(Style_Property, ref _Style, value))
                {
                    StopTrackChanges(oldValue);
                    StartTrackChanges(_Style);
                }
            }
        }

        #endregion

        #region Tools

        private const string Tools_Property = "Tools";
        private ObservableCollection<ITool<ShapeBox>> _Tools;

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

        //This is for the fill function of the shapes toolbar. Shows whether user has enabled filling for the shape they draw
        private bool _IsFillEnabled = false;
        private const string IsFillEnabled_Property = "IsFillEnabled";
        public bool IsFillEnabled
        {
            get
            {
                return _IsFillEnabled;
            }
            set
            {
                Set(IsFillEnabled_Property, ref _IsFillEnabled, value);
            }
        }

        #endregion

        [InjectionMethod]
        public void Initialize()
        {
            _trackingService = DIContainer.Resolve<ITrackingService>();
            _toolFactory = DIContainer.Resolve<IToolFactory>();
            // Resolved before CreateTools because selecting the first tool calls PropsVM.Refresh.
            PropsVM = DIContainer.Resolve<ToolPropertiesViewModel>();
            _history = DIContainer.Resolve<IHistoryCore>();

            CreateTools();
            // Set after the first tool is selected, so fill starts off even when that tool is a
            // rectangle or a circle.
            IsFillEnabled = false;
        }

        private void CreateTools()
        {
            this.Tools = new ObservableCollection<ITool<ShapeBox>>();
            foreach(var tool in _toolFactory.GetTools())
            {
                this.Tools.Add(tool);
            }
            // First throws when the factory returns no tools.
            this.SelectedTool = this.Tools.First();
        }

        private void StartTrackChanges(ShapeStyle style)
        {
            style?.StartListen();
        }

        private void StopTrackChanges(ShapeStyle style)
        {
            style?.StopListen();
        }

        public ShapeBox CreateShape(AnnotatingContext context)
        {
            var toolshape = _SelectedTool.CreateShape(context);
            // Every item in the properties view is cast to ShapeStyleProperty before it is applied
            // to the new shape's decorator.
            toolshape.Decorator.Apply(PropsVM.AvailableItems.Cast<ShapeStyleProperty>());
            return toolshape;
        }

        public void HandleKeyUp(KeyEventArgs e)
        {
            // Keyboard.Modifiers reads the current modifier state. Any Ctrl combination returns
            // early, so tool shortcuts never fire while Ctrl is held.
            if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            {
                if (e.Key == Key.Z)
                {
                    // The undo is reported to tracking even when there is nothing to undo, and
                    // each key press undoes at most one step.
                    _trackingService.AnnotationsUndo(CampaignMedium.ApplicationKeyboard);

                    if (_history.CanUndo)
                    {
                        _history.Undo(1);
                    }
                }

                if (e.Key == Key.Y)
                {
                    _trackingService.AnnotationsRedo(CampaignMedium.ApplicationKeyboard);

                    if (this._history.CanRedo)
                    {
                        this._history.Redo(1);
                    }
                }

                return;
            }

            // Shortcuts work only with no modifier held, so Shift or Alt with a key does nothing.
            if (Keyboard.Modifiers != ModifierKeys.None)
                return;

            // When several tools share a shortcut key, the first one in the list wins.
            var tool = this.Tools.FirstOrDefault(x => x.Shortcut == e.Key);
            if (tool != null)
            {
                SelectedTool = tool;

                // Tracked with the keyboard as its source even when the shortcut picks the tool
                // that is already selected.
                TrackToolChanged(SelectedTool, true);

                e.Handled = true;
            }
        }

        void TrackToolChanged(ITool<ShapeBox> selectedTool, bool isShortcut = false)
        {
            _trackingService.AnnotationToolChanged(selectedTool.TrackingEventName, isShortcut ? CampaignMedium.ApplicationKeyboard : CampaignMedium.ApplicationToolstrip);
        }
    }
}
