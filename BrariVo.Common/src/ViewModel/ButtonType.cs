namespace BrariVo.Common.ViewModel
{
    /// <summary>
    /// List of the supported button styles
    /// </summary>
    public enum ButtonType
    {
        /// <summary>
        /// The regular style, used when nothing else is specified.
        /// </summary>
        Default,
        /// <summary>
        /// A call to action button
        /// </summary>
        Primary,
        /// <summary>
        /// A link that triggers an action
        /// </summary>
        Link,
        /// <summary>
        /// Used to indicate a special action that stands appart of the rest.
        /// </summary>
        Special,
        /// <summary>
        /// An alternative  to the normal button style
        /// </summary>
        Alternate,
        Cancel = Default,
        Save = Primary,
        PrimaryAction = Primary,
        Premium = Special,
        Highlighted = Special,
        Secondary = Alternate
    }
}
