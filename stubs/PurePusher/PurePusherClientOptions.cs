// Stand-in for PurePusher's PurePusherClientOptions: where and how the client connects.
using System.Net;
using PurePusher.Interfaces;
using PurePusher.Types;

namespace PurePusher
{
    public class PurePusherClientOptions
    {
        /// <summary>Writes every frame sent and received to the trace output.</summary>
        public bool DebugMode { get; set; }
        public IAuthorizer Authorizer { get; set; }
        /// <summary>Kept for the caller; the stand-in checks certificates as the framework does.</summary>
        public bool IgnoreCertErrors { get; set; }
        public ISerializer Serializer { get; set; }
        public IWebProxy Proxy { get; set; }
        public ProtocolVersions ProtocolVersion { get; set; } = ProtocolVersions.V7;
        /// <summary>wss:// when true, ws:// when false.</summary>
        public bool Encrypted { get; set; } = true;
        /// <summary>Push host, with ":port" when not the scheme's default; the endpoint is {scheme}://Host/app/{key}.</summary>
        public string Host { get; set; } = "ws.pusherapp.com";
    }
}
