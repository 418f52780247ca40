/*
 * Copy kinds numbered 0 to 3; the PascalCase aliases share those values, so WebPage and PrivateUrl
 * both equal link_normal and Image equals content.
 */
namespace BrariVo.Common.UserInterface.Tracking
{
    public enum ContentCopyType
    {
        link_normal = 0,
        link_direct = 1,
        link_download = 2,
        content = 3,
        PrivateUrl = link_normal,
        WebPage = link_normal,
        DirectLink = link_direct,
        DownloadLink = link_download,
        Download = link_download,
        Content = content,
        Image = content
    }
}
