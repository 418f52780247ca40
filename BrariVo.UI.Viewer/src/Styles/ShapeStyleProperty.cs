/*
 * One editable style entry that pairs a dependency property with a label and a value, with change
 * notification for bindings. Value changes also raise ValueChanged, which a ShapeStyle turns into
 * StyleChanged.
 */
using GalaSoft.MvvmLight;
using System;
using System.Windows;

namespace BrariVo.UI.Viewer.Styles
{
    public class ShapeStyleProperty : ObservableObject
    {
        private DependencyProperty _Property;
        public DependencyProperty Property
        {
            get { return _Property; }
            set { Set(() => Property, ref _Property, value); }
        }

        private string _Label;
        public string Label
        {
            get { return _Label; }
            set { Set(() => Label, ref _Label, value); }
        }
        private object _Value;
        public object Value
        {
            get { return _Value; }
            set
            {
                // Set returns true only when the value actually differs, so assigning the same
                // value raises neither PropertyChanged nor ValueChanged.
                if (Set(() => Value, ref _Value, value))
                    ValueChanged?.Invoke(this, new EventArgs());
            }
        }
        public event EventHandler ValueChanged;
        public ShapeStyleProperty(DependencyProperty property, object value) : this(property)
        {
            Value = value;
        }
        public ShapeStyleProperty(DependencyProperty property)
        {
            Property = property;
        }
        public ShapeStyleProperty()
        {

        }
        /// <summary>
        /// Updates bindings through PropertyChanged but skips ValueChanged, so a listening
        /// ShapeStyle raises no StyleChanged.
        /// </summary>
        public void SilentlyChangeValue(object newValue)
        {
            _Value = newValue;
            RaisePropertyChanged(() => Value);
        }
        /// <summary>
        /// Value is assigned by reference, so a brush is shared between the copy and the original.
        /// </summary>
        public virtual ShapeStyleProperty Copy()
        {
            return new ShapeStyleProperty()
            {
                Label = this.Label,
                Property = this.Property,
                Value = this.Value
            };
        }
    }
}
