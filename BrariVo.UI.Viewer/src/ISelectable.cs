namespace BrariVo.UI.Viewer
{
    /// <summary>
    /// Interface for UI objects that can be selected in the canvas
    /// </summary>
    public interface ISelectable
    {
        /// <summary>
        /// Set by selection logic when the object becomes the current selection.
        /// </summary>
        bool IsSelected { get; set; }
    }
}
