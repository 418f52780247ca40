/*
 * Extends a style entry with two observable flags, IsVisible and IsChanged, which raise change
 * notification through the MVVM Light Set helper. Copy builds a new editable entry from any plain
 * entry.
 */
using BrariVo.Annotate.Shapes;
using GalaSoft.MvvmLight;
using System.Runtime.CompilerServices;
using System.Windows;

namespace BrariVo.Annotate.Styles
{
    public class ShapeStyleEditable : ShapeStyleProperty
    {
        private const string IsVisible_Property = "IsVisible";
        private bool _IsVisible = false;

        private const string IsChanged_Property = "IsChanged";
        private bool _IsChanged = false;

        public bool IsVisible
        {
            get { return _IsVisible; }
            set { Set(IsVisible_Property, ref _IsVisible, value); }
        }

        public bool IsChanged
        {
            get { return _IsChanged; }
            set { Set(IsChanged_Property, ref _IsChanged, value); }
        }
       

        /// <summary>
        /// Copies the argument's Property, Value and Label; the flags start false.
        /// </summary>
        public virtual ShapeStyleEditable Copy(ShapeStyleProperty copyFrom)
        {
            // Copy reads only its argument and ignores this instance. Setting Value here runs the
            // setter, but the new object has no ValueChanged subscribers yet.
            var result = new ShapeStyleEditable
            {
                Property = copyFrom.Property,
                Value = copyFrom.Value,
                Label = copyFrom.Label
            };

            return result;
        }
    }
}
