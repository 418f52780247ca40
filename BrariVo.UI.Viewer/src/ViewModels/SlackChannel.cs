/*
 * Plain data holder pairing a channel name with its identifier.
 */
namespace BrariVo.UI.Viewer.ViewModels
{
    public class SlackChannel
    {
        public string Name { get; set; }
        public string Id { get; set; }
    }
}
