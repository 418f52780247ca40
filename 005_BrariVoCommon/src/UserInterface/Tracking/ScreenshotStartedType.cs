namespace BrariVo.Common.UserInterface.Tracking
{
    public enum ScreenshotStartedType
    {
        normal,
        and_shared,
        delayed,
        and_annotated,
        window
    }
}
