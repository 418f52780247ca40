/*
 * Pairs a WPF dependency property with a label and a stored value. Each of them raises
 * property-change notification, and a separate ValueChanged event fires only when the value really
 * changes. ShapeStyle listens to ValueChanged to merge changes, while SilentlyChangeValue updates
 * bindings without firing it.
 */
using BrariVo.Annotate.Shapes;
using GalaSoft.MvvmLight;
using System;
using System.Runtime.CompilerServices;
using System.Windows;

namespace BrariVo.Annotate.Styles
{
    public class ShapeStyleProperty : ObservableObject
    {
        private const string Property_Property = "Property";
        private DependencyProperty _Property;

        private const string Label_Property = "Label";
        private string _Label;

        private const string Value_Property = "Value";
        private object _Value;
        
        public event EventHandler ValueChanged;

        /// <summary>
        /// Chains to the property-only constructor and then sets Value through the setter; no
        /// listener can be attached yet, so ValueChanged reaches no one.
        /// </summary>
        public ShapeStyleProperty(DependencyProperty property, object value)
            : this(property)
        {
            Value = value;
        }

        public ShapeStyleProperty(DependencyProperty property)
        {
            Property = property;
        }

        public ShapeStyleProperty()
        {  }

        public DependencyProperty Property 
        {
            get { return _Property; }
            set { Set(Property_Property, ref _Property, value); }
        }

        public string Label
        {
            get { return _Label; }
            set { Set(Label_Property, ref _Label, value); }
        }

        public object Value 
        {
            get { return _Value; }
            set
            {
                // MVVM Light's Set returns false when the new value equals the old one, so
                // assigning an equal value raises neither PropertyChanged nor ValueChanged.
                if(Set(Value_Property, ref _Value, value))
                {
                    ValueChanged?.Invoke(this, EventArgs.Empty);
                }                
            }
        }

        /// <summary>
        /// Skips the equality check and ValueChanged, so bound UI refreshes while ShapeStyle's
        /// StyleChanged stays silent.
        /// </summary>
        public void SilentlyChangeValue(object newValue)
        {
            _Value = newValue;
            RaisePropertyChanged(Value_Property);
        }

        /// <summary>
        /// The copy shares the same Value object reference, and assigning it on the fresh instance
        /// fires ValueChanged to no listener.
        /// </summary>
        public virtual ShapeStyleProperty Copy()
        {
            var result = new ShapeStyleProperty
            {
                Label = Label,
                Property = Property,
                Value = Value
            };

            return result;
        }
    }
}
