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
        /// Copies from this instance, not from the argument, and leaves Label, IsVisible and
        /// IsChanged at their defaults.
        /// </summary>
        public virtual ShapeStyleEditable Copy(ShapeStyleProperty copyFrom)
        {
            return new ShapeStyleEditable()
            {
                Property = this.Property,
                Value = this.Value
            };
        }
    }
}
