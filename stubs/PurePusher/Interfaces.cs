// Stand-in for PurePusher's Interfaces and Types: the channel authorizer, the JSON serializer the
// client reads and writes frames with, and the protocol version.
namespace PurePusher.Interfaces
{
    /// <summary>Returns the auth endpoint's JSON answer ({"auth": "...", "channel_data": ...}) for a private channel.</summary>
    public interface IAuthorizer
    {
        string Authorize(string channelName, string socketId);
    }

    public interface ISerializer
    {
        T Deserialize<T>(string json);
        byte[] Serialize(object obj);
    }
}

namespace PurePusher.Types
{
    public enum ProtocolVersions
    {
        V5 = 5,
        V7 = 7
    }
}
