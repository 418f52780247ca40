using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using BrariVo.Annotate.Shapes;
using BrariVo.Annotate.Styles;
using BrariVo.Annotate.Tools;
using BrariVo.Annotate.ViewModels;
using Microsoft.Practices.Unity;

namespace BrariVo.Annotate.Services
{
    /// <summary>
    /// Handles the interactions between:
    /// - Selected tool
    /// - Selected shape
    /// - User updated styles (UI)
    /// </summary>
    public class StyleService : IStyleService
    {
        private ISelectionService _selection;
        private ToolsViewModel _tools;
        private ToolPropertiesViewModel _props;
        private IUnityContainer _diContainer;
        private StyleContainer _container;
        /// <summary>
        /// Remembered so selection changes with no new shape can fall back to this tool's defaults;
        /// it must be set by SwitchToolContext before any selection event.
        /// </summary>
        private ITool<ShapeBox> _lastSelectedTool;


        /// <summary>
        /// Manages the sync.
        /// </summary>
        /// <param name="diContainer"></param>
        /// <param name="selection"></param>
        /// <param name="tools"></param>
        public StyleService(IUnityContainer diContainer, ISelectionService selection, ToolsViewModel tools)
        {
            _diContainer = diContainer;
            _selection = selection;
            _tools = tools;
            _props = _tools.PropsVM;

            _container = diContainer.Resolve<StyleContainer>();

        }

        /// <summary>
        /// Must be called only once, to initialize the style service.
        /// </summary>
        public void Initialize()
        {
            // sync tools with style ui
            _tools.ToolChanged += ToolChanged;

            // sync selection with style ui
            _selection.SelectionChanged += SelectionChanged;

            // switch to selected tool
            this.SwitchToolContext(_tools.SelectedTool);
        }

        /// <summary>
        /// Called when a tool was selected.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ToolChanged(object sender, OldNewEventArgs<ITool<ShapeBox>,ITool<ShapeBox>> e)
        {
            this.SwitchToolContext(e.NewValue);
        }

        /// <summary>
        /// Called when selection changed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SelectionChanged(object sender, OldNewEventArgs<ShapeBox, ShapeBox> e)
        {
            this.HandleSelectionChanged(e.OldValue, e.NewValue);
        }

        /// <summary>
        /// Called when user changed style using UI.
        /// </summary>
        public void HandleStyleChanged()
        {
            // extract properties
            var newProps = _props.AvailableItems.Cast<ShapeStyleEditable>();

            var shape = _selection.CurrentSelection;
            if (shape != null)
            {
                // The shape is bracketed by start/completed calls around the style apply, so it
                // can treat the edit as one change.
                shape.StyleChangeStarted();
                shape.Decorator.Apply(_props.AvailableItems.Cast<ShapeStyleProperty>());
                // Saving also happens with a shape selected, so its new style becomes the default
                // for the next drawing.
                SaveStyle(newProps);
                shape.StyleChangeCompleted();
            }
            else
            {
                // just save, since theres no selection, only used when drawing object  
                SaveStyle(newProps);
            }

            // refresh ui by "deactivating" and then sync again
            this.HandleSelectionChanged(shape, null);
        }

        /// <summary>
        /// Handle selection change.
        /// </summary>
        /// <param name="oldValue"></param>
        /// <param name="newValue"></param>
        public void HandleSelectionChanged(ShapeBox oldValue, ShapeBox newValue)
        {
            // Nothing to sync when neither side has a shape.
            if (oldValue == null && newValue == null)
                return;

            // default source
            var source = _lastSelectedTool.GetDefaultProperties();
            // source for saved state
            var state = _container.SavedState;

            // if user selected a shape, take state from the shape
            if (newValue != null)
            {
                // properties from shape as new source
                source = newValue.Decorator?.Extract().Properties;
                // properties from shape as state
                state = newValue?.Decorator?.Extract().Properties;
            }

            this.Switch(source, state);

        }

        /// <summary>
        /// Saves the state of different properties.
        /// </summary>
        /// <param name="source"></param>
        private void SaveStyle(IEnumerable<ShapeStyleEditable> source)
        {
            _container.Save(source);
            // Flags are cleared after saving, so only edits made since are marked changed.
            ClearIsChanged(source);
        }

        /// <summary>
        /// Switch the state and value to the corresponding tool.
        /// </summary>
        /// <param name="selectedTool"></param>
        public void SwitchToolContext(ITool<ShapeBox> selectedTool)
        {
            this._lastSelectedTool = selectedTool; 
            // A null tool here throws when reading its defaults.
            var props  = _lastSelectedTool.GetDefaultProperties();

            this.Switch(props, _container.SavedState);
        }

        /// <summary>
        /// List to swith between.
        /// </summary>
        /// <param name="properties"></param>
        public void Switch(IEnumerable<ShapeStyleProperty> properties, IEnumerable<ShapeStyleProperty> valueSource)
        {
            // "add" missing properties
            foreach (var item in properties)
            {
                // Items are matched by Property; the found item also takes this item's label.
                var prop = (ShapeStyleEditable) FindStyleProperty(_props.Items, item);
                if (prop == null)
                {
                    // was not inside the current list
                    prop = new ShapeStyleEditable()
                    {
                        Property = item.Property,
                        
                    };
                    // Only newly created items are subscribed, so each panel item gets one
                    // handler.
                    prop.ValueChanged += Item_ValueChanged;

                    _props.Items.Add(prop);

                    // also add new property to saved state
                    if (FindStyleProperty(_container.SavedState, item) == null)
                    {
                        // A new property enters saved state as the same panel object, so later
                        // panel edits show in saved state directly.
                        _container.SavedState.Add(prop);
                    }
                }
            }

            // filter the items
            ChangeVisible(_props.Items, properties);

            // if no state is available, show defaults
            if (valueSource == null)
                valueSource = _container.SavedState;

            // update all the values
            ApplyStyle(valueSource, _props.Items);

            // clear all flags
            ClearIsChanged(_props.Items);

            _props.Refresh();
        }

        #region private helpers

        /// <summary>
        /// Changes the visibility of items inside a observable collection.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="filter"></param>
        private void ChangeVisible(ObservableCollection<ShapeStyleEditable> source, IEnumerable<ShapeStyleProperty> filter)
        {
            foreach (var item in source)
            {
                // Reset first so any item not in the filter ends hidden.
                item.IsVisible = false;
                if (FindStyleProperty(filter, item) != null)
                {
                    item.IsVisible = true;
                }
            }
        }

        /// <summary>
        /// Applies the slected styles (from) to the target list (to).
        /// </summary>
        /// <param name="from"></param>
        /// <param name="to"></param>
        private void ApplyStyle(IEnumerable<ShapeStyleProperty> from, ObservableCollection<ShapeStyleEditable> to)
        {
            foreach (var item in from)
            {
                var toItem = (ShapeStyleEditable)FindStyleProperty(to, item);
                // Values with no matching panel item are skipped.
                if (toItem != null)
                {
                    toItem.SilentlyChangeValue(item.Value);
                }
            }
        }

        /// <summary>
        /// Find the style property whitin a list.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="toFind"></param>
        /// <returns></returns>
        private ShapeStyleProperty FindStyleProperty(IEnumerable<ShapeStyleProperty> source, ShapeStyleProperty toFind)
        {
            // Matches on Property only; a null source returns null.
            var prop = source?.FirstOrDefault(x => x.Property == toFind.Property);

            // update original label
            if (prop != null)
                prop.Label = toFind.Label;

            return prop;
        }

        /// <summary>
        /// Called when user changed a value on UI.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Item_ValueChanged(object sender, System.EventArgs e)
        {
            ((ShapeStyleEditable)sender).IsChanged = true;

            // Saves first; HandleStyleChanged then saves again and applies the values to any
            // selected shape.
            this.SaveStyle(_props.Items);
            // update the shapes
            this.HandleStyleChanged();
           
        }

        /// <summary>
        /// Clears the IsChanged flag.
        /// </summary>
        /// <param name="items"></param>
        private void ClearIsChanged(IEnumerable<ShapeStyleEditable> items)
        {
            foreach (var item in items)
            {
                // Every item is reset, visible or not.
                item.IsChanged = false;
            }
        }
        #endregion
    }
}
