using GalaSoft.MvvmLight;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace BrariVo.UI.Viewer.Styles
{
    /// <summary>
    /// In the edit shape tool, this class contains properties and methods relevant on the stype component of a shape.
    /// </summary>
    public class ShapeStyle : ObservableObject
    {
        /// <summary>
        /// Not exposed as observable, so callers see a plain enumeration.
        /// </summary>
        private ObservableCollection<ShapeStyleProperty> _Properties = new ObservableCollection<ShapeStyleProperty>();
        /// <summary>
        /// All styling properties of this style
        /// </summary>
        public IEnumerable<ShapeStyleProperty> Properties => _Properties;
        /// <summary>
        /// Adds a new style property to the property collection. If the <paramref name="value"/> is null use <paramref name="property"/>'s default value.
        /// </summary>
        /// <param name="label">A friendly name for this editable</param>
        /// <param name="property">The property being editted</param>
        /// <param name="value">The new value for this styling property</param>
        public ShapeStyleProperty AddOrReplace(string label, DependencyProperty property, object value = null)
        {
            // An existing entry for the same property is removed before the new one is appended.
            var existing = this[property];
            if (existing != null)
            {
                existing.ValueChanged -= ShapeProperty_ValueChanged;
                Remove(existing);
            }
            value = value ?? property.DefaultMetadata.DefaultValue; // if value is null, use the property's default value
            return Add(label, property, value);
        }
        private ShapeStyleProperty Add(string label, DependencyProperty property, object value)
        {
            var shapeProperty = new ShapeStyleProperty() { Label = label, Property = property, Value = value };
            _Properties.Add(shapeProperty);
            return shapeProperty;
        }
        private void Remove(ShapeStyleProperty shapeProperty)
        {
            _Properties.Remove(shapeProperty);
        }
        public event EventHandler StyleChanged;
        private void ShapeProperty_ValueChanged(object sender, EventArgs e)
        {
            StyleChanged?.Invoke(this, e);
        }
        /// <summary>
        /// Extracts the default style for an UIElement. A static factory that give you a new instance of ShapeStyle.
        /// </summary>
        public virtual ShapeStyle GetDefaults()
        {
            return new ShapeStyle();
        }
        /// <summary>
        /// Finds a <see cref="ShapeStyleProperty"/>'s value based on the UI property (a <see cref="DependencyProperty"/> property)
        /// </summary>
        /// <param name="uiProperty">A dependency property of a <see cref="ShapeBox"/> element</param>
        /// <returns>Assosiated <see cref="ShapeStyleProperty"/></returns>
        public ShapeStyleProperty this[DependencyProperty uiProperty] { get => Properties.FirstOrDefault(x => x.Property == uiProperty); set => _ = this[uiProperty]; }
        /// <summary>
        /// Start listening for changes in the style
        /// </summary>
        public void StartListen()
        {
            // Only properties present now are subscribed; ones added later are not. Calling this
            // twice subscribes twice, so each change would raise StyleChanged twice.
            foreach (var item in _Properties)
            {
                item.ValueChanged += ShapeProperty_ValueChanged;
            }
        }
        /// <summary>
        /// Stop listening for changes in the style
        /// </summary>
        public void StopListen()
        {
            foreach (var item in _Properties)
            {
                item.ValueChanged -= ShapeProperty_ValueChanged;
            }
        }
    }
}
