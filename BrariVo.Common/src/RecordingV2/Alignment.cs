/*
 * Three-way alignment, numbered 0 to 2, so an unset value is Start.
 */
namespace BrariVo.Common.RecordingV2
{
    public enum Alignment
    {
        Start,
        Center,
        End
    }
}
