// Plain stand-in for Sharpbrake.Client's AirbrakeConfig: the project settings an Airbrake notifier
// would be built from. The program builds one and sends nothing through it.
namespace Sharpbrake.Client
{
    public class AirbrakeConfig
    {
        public string ProjectKey { get; set; }
        public string ProjectId { get; set; }
        public string AppVersion { get; set; }
        public string Environment { get; set; }
    }
}
