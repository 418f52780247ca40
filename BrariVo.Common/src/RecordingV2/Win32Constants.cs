namespace BrariVo.Common.RecordingV2
{
    /// <summary>
    /// AppWindow and SizeBox share the value 0x00040000, so the two cannot be told apart once
    /// parsed.
    /// </summary>
    internal enum WindowStyles : long
    {
        Child = 0x40000000, // <summary> WS_CHILD constant value used with the GetWindowLong Win32 API function. </summary>
        /// <summary>
        /// ToolWindow and AppWindow are extended styles, read with ExStyle, while Child and SizeBox
        /// are read with Style.
        /// </summary>
        ToolWindow = 0x00000080,
        AppWindow = 0x00040000,
        SizeBox = 0x00040000,
    }

    internal enum GetWindowLongValue : int
    {
        /// <summary>
        /// Negative indexes select the style fields instead of window memory offsets.
        /// </summary>
        Style = -16, // <summary> GetWindowLongValue GWL_STYLE constant used to get the style.  </summary>
        ExStyle = -20, // <summary> GetWindowLongValue GWL_EXSTYLE constant used to get the extended style.  </summary>
    }

    internal enum GetWindowEnum : int
    {
        /// <summary>
        /// Index for GetWindow to fetch the owner window.
        /// </summary>
        Owner = 0x4
    }

    /// <summary>
    /// Flags for SetWindowPos: show the window without activating it.
    /// </summary>
    internal enum SetWindowPositionFlags
    {
        ShowWindow = 0x0040,
        NoActivate = 0x0010
    }
}
