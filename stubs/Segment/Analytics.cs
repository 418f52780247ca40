// Plain stand-in for Segment's Analytics, Config and Client (Analytics.NET): the calls the program
// makes are accepted and nothing is sent anywhere.
using Segment.Model;

namespace Segment
{
    public static class Analytics
    {
        public static Client Client { get; private set; }

        public static void Initialize(string writeKey)
        {
            Initialize(writeKey, new Config());
        }

        public static void Initialize(string writeKey, Config config)
        {
            Client = new Client(writeKey, config);
        }

        public static void Dispose()
        {
            Client = null;
        }
    }

    public class Config
    {
        public bool Async { get; private set; } = true;

        public Config SetAsync(bool async)
        {
            Async = async;
            return this;
        }
    }

    public class Client
    {
        public string WriteKey { get; }
        public Config Config { get; }

        public Client(string writeKey, Config config)
        {
            WriteKey = writeKey;
            Config = config;
        }

        public void Identify(string userId, Traits traits, Options options) { }

        public void Track(string userId, string eventName, Properties properties, Options options) { }

        public void Alias(string previousId, string userId) { }
    }
}
