/*
 * Holds an ordered set of style entries, one per dependency property, and forwards their value
 * changes as a single StyleChanged event. AddOrReplace is the only public way in: it drops any
 * entry for the same property and then appends a new one, so a lookup by property finds at most
 * one match. Listening is explicit. StartListen subscribes every entry present at that moment and
 * StopListen unsubscribes them, so an entry added after StartListen raises nothing until
 * StartListen runs again.
 */
using BrariVo.Annotate.Shapes;
using GalaSoft.MvvmLight;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;

namespace BrariVo.Annotate.Styles
{
    public class ShapeStyle : ObservableObject
    {
        private const string Properties_Property   = "Properties";
        private ObservableCollection<ShapeStyleProperty> _Properties = new ObservableCollection<ShapeStyleProperty>();

        /// <summary>
        /// Raised when a subscribed entry's Value changes through its setter; the sender is this
        /// style, not the entry.
        /// </summary>
        public event EventHandler StyleChanged;

        public IEnumerable<ShapeStyleProperty> Properties => _Properties;
        

        /// <summary>
        /// A null value falls back to the property's metadata default. An existing entry for the
        /// same property is replaced.
        /// </summary>
        public ShapeStyleProperty AddOrReplace(string label, DependencyProperty property, object value = null)
        {
            // Unsubscribing before removal keeps the dropped entry from still raising StyleChanged
            // if something changes it later.
            var existing = this[property];
            if (existing != null)
            {
                existing.ValueChanged -= ShapeProperty_ValueChanged;
                Remove(existing);
            }
            if(value == null)
            {
                // An explicit null can never be stored here, because it is always turned into the
                // property's metadata default.
                value = property.DefaultMetadata.DefaultValue;
            }
            
            // The new entry is not subscribed here, so its changes reach StyleChanged only after
            // StartListen.
            return Add(label, property, value);            
        }

        private ShapeStyleProperty Add(string label, DependencyProperty property, object value)
        {
            var result = new ShapeStyleProperty
            {
                Label = label,
                Property = property,
                Value = value
            };

            _Properties.Add(result);
            return result;
        }

        private void Remove(ShapeStyleProperty shapeProperty)
        {
            _Properties.Remove(shapeProperty);
        }

        private void ShapeProperty_ValueChanged(object sender, EventArgs e)
        {
            StyleChanged?.Invoke(this, e);
        }

        public virtual ShapeStyle GetDefaults()
        {
            return new ShapeStyle();
        }

        public ShapeStyleProperty this[DependencyProperty uiProperty]
        {
            get
            {
                // DependencyProperty instances compare by reference; null comes back when no entry
                // holds this property.
                ShapeStyleProperty current = Properties.FirstOrDefault(x => x.Property == uiProperty);
                return current;
            }
            set
            {
                ShapeStyleProperty current = this[uiProperty];
            }           
        }

        /// <summary>
        /// Calling this twice without StopListen subscribes each entry twice, so StyleChanged then
        /// fires twice per change.
        /// </summary>
        public void StartListen()
        {
            foreach (var item in _Properties)
            {
                item.ValueChanged += ShapeProperty_ValueChanged;
            }
        }

        public void StopListen()
        {
            foreach (var item in _Properties)
            {
                item.ValueChanged -= ShapeProperty_ValueChanged;
            }
        }
    }
}
