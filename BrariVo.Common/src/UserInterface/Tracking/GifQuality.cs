/*
 * GIF quality values fall as the named level rises: low 8, medium 4, height 2.
 */
namespace BrariVo.Common.UserInterface.Tracking
{
    public enum GifQuality
    {
        low = 8,
        medium = 4,
        height = 2
    }
}
