namespace BrariVo.UI.Viewer.Styles
{
    /// <summary>
    /// Represents a <see cref="ShapeStyleProperty"/> item that is editable and fully localized
    /// </summary>
    public class ShapeStyleEditable : ShapeStyleProperty
    {
        private bool _IsVisible;
        public bool IsVisible
        {
            get { return _IsVisible; }
            set { Set(() => IsVisible, ref _IsVisible, value); }
        }
        private bool _IsChanged;
        public bool IsChanged
        {
            get { return _IsChanged; }
            set { Set(() => IsChanged, ref _IsChanged, value); }
        }
        /// <summary>
        /// Copies Property, Value and Label from the argument, and leaves IsVisible and
        /// IsChanged at their defaults.
        /// </summary>
        public virtual ShapeStyleEditable Copy(ShapeStyleProperty copyFrom)
        {
            return new ShapeStyleEditable()
            {
                Property = copyFrom.Property,
                Value = copyFrom.Value,
                Label = copyFrom.Label
            };
        }
    }
}
