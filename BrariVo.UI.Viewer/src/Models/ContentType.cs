namespace BrariVo.UI.Viewer.Models
{
    /// <summary>
    /// The content type of this data
    /// </summary>
    public enum ContentType
    {
        /// <summary>
        /// Content will be or is an image
        /// </summary>
        Image,

        /// <summary>
        /// Content will be or is a video
        /// </summary>
        Video,

        /// <summary>
        /// Content will be or is a file
        /// </summary>
        File
    }
}
