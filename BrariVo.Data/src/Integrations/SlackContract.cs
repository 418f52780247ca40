/*
 * Plain data classes that mirror the JSON returned by the Slack Web API methods channels.list and
 * chat.postMessage, which SlackService requests as typed results. The lower-case,
 * underscore-separated property names match the JSON keys as sent, so fields map by name without
 * attributes. Topic and Purpose share one shape, and Channel nests both. The two response classes
 * carry the ok flag that tells whether the call succeeded.
 */
using System.Collections.Generic;

namespace BrariVo.Data.Integrations
{
    public class Topic
    {
        public string value { get; set; }
        public string creator { get; set; }
        /// <summary>
        /// Unix time in seconds of the last change, as the API sends it.
        /// </summary>
        public int last_set { get; set; }
    }

    public class Purpose
    {
        public string value { get; set; }
        public string creator { get; set; }
        public int last_set { get; set; }
    }

    public class Channel
    {
        public string id { get; set; }
        public string name { get; set; }
        public bool is_channel { get; set; }
        public int created { get; set; }
        public bool is_archived { get; set; }
        public bool is_general { get; set; }
        public int unlinked { get; set; }
        public string creator { get; set; }
        public string name_normalized { get; set; }
        public bool is_shared { get; set; }
        public bool is_org_shared { get; set; }
        public bool is_member { get; set; }
        public bool is_private { get; set; }
        public bool is_mpim { get; set; }
        public List<string> members { get; set; }
        public Topic topic { get; set; }
        public Purpose purpose { get; set; }
        public List<string> previous_names { get; set; }
        public int num_members { get; set; }
    }

    public class ResponseMetadata
    {
        public List<string> messages { get; set; }
        public List<string> warnings { get; set; }
    }

    public class SlackChannelListResponse
    {
        /// <summary>
        /// False when the API refused the call; a default-constructed response also reads false.
        /// </summary>
        public bool ok { get; set; }
        public List<Channel> channels { get; set; }
        public string warning { get; set; }
        public ResponseMetadata response_metadata { get; set; }
    }

    public class SlackPostMessageResponse
    {
        public bool ok { get; set; }
        public string channel { get; set; }
        /// <summary>
        /// Slack identifies a posted message by its channel together with this timestamp string.
        /// </summary>
        public string ts { get; set; }
        public Message message { get; set; }
    }

    public class Message
    {
        public string type { get; set; }
        public string user { get; set; }
        public string text { get; set; }
        public string ts { get; set; }
    }
}
