namespace BrariVo.Common.UserInterface.Tracking
{
    public enum ContentCopyType
    {
        /// <summary>
        /// Numbered to match the order of the copy link options.
        /// </summary>
        link_normal = 0,
        link_direct = 1,
        link_download = 2,
        content = 3
    }
}
