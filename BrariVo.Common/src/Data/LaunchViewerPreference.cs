namespace BrariVo.Common.Data
{
    /// <summary>
    /// Stores one user's choice, keyed by UserId, of whether the viewer opens after a capture;
    /// false by default.
    /// </summary>
    public class LaunchViewerPreference
    {
        /// <summary>
        /// Gets or sets the user identifier.
        /// </summary>
        /// <value>
        /// The user identifier.
        /// </value>
        public int UserId { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to launch viewer.
        /// </summary>
        /// <value>
        ///   <c>true</c> if launch viewer; otherwise, <c>false</c>.
        /// </value>
        public bool LaunchViewer { get; set; }
    }
}
