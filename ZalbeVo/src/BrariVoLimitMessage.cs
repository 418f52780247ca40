/*
 * Strings for a limit message: a title and body, plus an error title, an action title and link, an
 * image link and an offer title, each read from its own key.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace ZalbeVo
{
    [DataContract]
    public class BrariVoLimitMessage
    {
        [DataMember(Name = "message")]
        public string Message { get; set; }

        [DataMember(Name = "title")]
        public string Title { get; set; }

        [DataMember(Name = "limit_error_title")]
        public string LimitErrorTitle { get; set; }

        [DataMember(Name = "limit_action_title")]
        public string LimitActionTitle { get; set; }

        /// <summary>
        /// Plain strings; nothing here checks they are valid links.
        /// </summary>
        [DataMember(Name = "limit_action_link")]
        public string LimitActionLink { get; set; }

        [DataMember(Name = "limit_image_link")]
        public string LimitImageLink { get; set; }

        [DataMember(Name = "limit_offer_title")]
        public string LimitOfferTitle { get; set; }
    }
}
