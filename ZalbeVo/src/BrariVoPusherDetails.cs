using System.Runtime.Serialization;

namespace ZalbeVo
{
    /// <summary>
    /// Push settings of the account ("socket"): where channels are authorized and their names.
    /// </summary>
    [DataContract]
    public class BrariVoPusherDetails
    {
        [DataMember(Name = "auth_url")]
        public string AuthUrl { get; set; }

        [DataMember(Name = "channels")]
        public PusherChannels Channels { get; set; }

        /// <summary>
        /// Channel names; the lowercase names match the JSON keys.
        /// </summary>
        [DataContract]
        public class PusherChannels
        {
            [DataMember(Name = "items")]
            public string items { get; set; }

            [DataMember(Name = "user")]
            public string user { get; set; }
        }
    }
}
