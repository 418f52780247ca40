/*
 * Holds a channel's display name and identifier as two plain settable strings.
 */
namespace BrariVo.Annotate.ViewModels
{
    public class SlackChannel
    {
        public string Name { get; set; }

        public string Id { get; set; }
    }
}
