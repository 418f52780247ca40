/*
 * Keeps the tool properties panel in step with the selected tool, the selected shape and a saved
 * style container. Initialize subscribes to tool and selection changes and loads the current
 * tool's defaults. Switch adds any missing editable entries, shows only those the active tool or
 * shape uses, and fills in values from the chosen source. Editing a value saves the panel's
 * entries and applies them to the selected shape's decorator. When a shape was selected, the panel
 * is then reloaded from the tool's defaults and the saved state.
 */
using BrariVo.UI.Viewer.Shapes;
using BrariVo.UI.Viewer.Styles;
using BrariVo.UI.Viewer.Tools;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Unity;

namespace BrariVo.UI.Viewer.Services
{
    public class StyleService : IStyleService
    {
        private ISelectionService _selection;
        private ViewModels.ToolsViewModel _tools;
        private ViewModels.ToolPropertiesViewModel _props;
        private IUnityContainer _diContainer;

        private Styles.StyleContainer _container = null;

        private ITool<ShapeBox> _lastSelectedTool;

        public StyleService(IUnityContainer diContainer, ISelectionService selection, ViewModels.ToolsViewModel tools)
        {
            _diContainer = diContainer;
            _selection = selection;
            _tools = tools;
            _props = _tools.PropsVM;
            // Resolved once; every lookup and save of the saved state goes through this instance.
            _container = _diContainer.Resolve<Styles.StyleContainer>();
        }

        public void Initialize()
        {
            // Initialize must run before any selection or style handling, because
            // _lastSelectedTool is set only by SwitchToolContext.
            _tools.ToolChanged += ToolChanged;
            _selection.SelectionChanged += SelectionChanged;
            SwitchToolContext(_tools.SelectedTool);
        }

        private void ToolChanged(object sender, OldNewEventArgs<ITool<ShapeBox>, ITool<ShapeBox>> e)
        {
            SwitchToolContext(e.NewValue);
        }

        private void SelectionChanged(object sender, OldNewEventArgs<ShapeBox, ShapeBox> e)
        {
            HandleSelectionChanged(e.OldValue, e.NewValue);
        }

        public void HandleStyleChanged()
        {
            var items = _props.AvailableItems.Cast<ShapeStyleEditable>();
            ShapeBox shape = _selection.CurrentSelection;
            if (shape is object)
            {
                shape.StyleChangeStarted();
                // The style is applied and saved between StyleChangeStarted and
                // StyleChangeCompleted, so the shape sees the change as one bracketed operation.
                shape.Decorator.Apply(_props.AvailableItems.Cast<ShapeStyleProperty>());
                SaveStyle(items);
                shape.StyleChangeCompleted();
            }
            else
            {
                SaveStyle(items);
            }
            // A null new value reloads the panel from the tool's defaults and the saved state;
            // with no shape selected, this returns at once.
            HandleSelectionChanged(shape, null);
        }

        public void HandleSelectionChanged(ShapeBox oldValue, ShapeBox newValue)
        {
            // There is nothing to show when there was no selection either before or after.
            if (oldValue is null && newValue is null) return;
            IEnumerable<ShapeStyleProperty> properties = _lastSelectedTool.GetDefaultProperties();
            IEnumerable<ShapeStyleProperty> source = _container.SavedState;
            if (newValue is object)
            {
                // A selected shape overrides both, and its decorator's properties decide which
                // entries are visible and supply their values.
                properties = newValue.Decorator?.Extract().Properties;
                source = newValue?.Decorator?.Extract().Properties;
            }
            Switch(properties, source);
        }


        private void SaveStyle(IEnumerable<ShapeStyleEditable> source)
        {
            _container.Save(source);
            ClearIsChanged(source);
        }

        public void SwitchToolContext(ITool<ShapeBox> selectedTool)
        {
            _lastSelectedTool = selectedTool;
            var properties = _lastSelectedTool.GetDefaultProperties();
            Switch(properties, _container.SavedState);
        }

        public void Switch(IEnumerable<ShapeStyleProperty> properties, IEnumerable<ShapeStyleProperty> valueSource)
        {
            // If the property container is missing values - add them.
            foreach (var toolProp in properties)
            {
                // Entries are matched by Property, and the match also takes the tool's label.
                var prop = (ShapeStyleEditable)FindStyleProperty(_props.Items, toolProp);
                if (prop is null)
                {
                    prop = new ShapeStyleEditable()
                    {
                        Property = toolProp.Property
                    };
                    // Only newly created entries are subscribed, so each entry gets one handler.
                    prop.ValueChanged += Item_ValueChanged;
                    _props.Items.Add(prop);

                    if (FindStyleProperty(_container.SavedState, toolProp) is null)
                    {
                        // The same entry object is added to the saved state when that state has no
                        // value for this property yet.
                        _container.SavedState.Add(prop);
                    }
                }
            }
            ChangeVisible(_props.Items, properties);
            if (valueSource is null) valueSource = _container.SavedState;
            // Values are copied into matching entries; entries that the source lacks keep their
            // previous values.
            ApplyStyle(valueSource, _props.Items);
            // Values just loaded are not user edits, so their change flags are reset.
            ClearIsChanged(_props.Items);

            _props.Refresh();
        }

        private void ChangeVisible(ObservableCollection<ShapeStyleEditable> source, IEnumerable<ShapeStyleProperty> filter)
        {
            foreach (var prop in source)
            {
                // Every entry is hidden first, then shown only when the filter contains the same
                // Property.
                prop.IsVisible = false;
                if (FindStyleProperty(filter, prop) is object)
                {
                    prop.IsVisible = true;
                }
            }
        }


        private void ApplyStyle(IEnumerable<ShapeStyleProperty> from, ObservableCollection<ShapeStyleEditable> to)
        {
            foreach (var prop in from)
            {
                var source = FindStyleProperty(to, prop);
                if (source is object)
                {
                    source.SilentlyChangeValue(prop.Value);
                }
            }
        }

        private ShapeStyleProperty FindStyleProperty(IEnumerable<ShapeStyleProperty> source, ShapeStyleProperty toFind)
        {
            // The first match wins, and a null source gives null.
            var result = source?.FirstOrDefault(x => x.Property == toFind.Property);
            if (result is object)
            {
                result.Label = toFind.Label;
            }
            return result;
        }

        private void Item_ValueChanged(object sender, System.EventArgs e)
        {
            ((ShapeStyleEditable)sender).IsChanged = true;
            // After the edited entry is flagged, the whole panel is saved and applied.
            SaveStyle(_props.Items);
            HandleStyleChanged();
        }

        private void ClearIsChanged(IEnumerable<ShapeStyleEditable> items)
        {
            foreach (var item in items)
            {
                item.IsChanged = false;
            }
        }
    }
}
