/*
 * BrariVoMessage carries a message's texts, links, state and two type strings, each bound to a
 * snake_case key; the static classes below hold the string values for those type fields and the
 * trigger names.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace ZalbeVo
{
    [DataContract]
    public class BrariVoMessage
    {
        public BrariVoMessage() { }

        /// <summary>
        /// Whole-number message id, 0 when the key is missing.
        /// </summary>
        [DataMember(Name = "id")]
        public int Id { get; set; }

        [DataMember(Name = "action_link")]
        public string ActionLink { get; set; }

        [DataMember(Name = "action_text")]
        public string ActionText { get; set; }

        [DataMember(Name = "body")]
        public string Body { get; set; }

        [DataMember(Name = "dismiss_text")]
        public string DismissText { get; set; }

        [DataMember(Name = "image_url")]
        public string ImageUrl { get; set; }

        [DataMember(Name = "subtitle")]
        public string Subtitle { get; set; }

        [DataMember(Name = "href")]
        public string Href { get; set; }

        [DataMember(Name = "state")]
        public string State { get; set; }

        /// <summary>
        /// Plain string; nothing here checks it against MessageType.
        /// </summary>
        [DataMember(Name = "message_type")]
        public string MessageType { get; set; }

        /// <summary>
        /// Plain string, checked against nothing here; MessageViewType holds its values.
        /// </summary>
        [DataMember(Name = "view_type")]
        public string ViewType { get; set; }
    }

    /// <summary>
    /// Wire values for BrariVoMessage.MessageType. The fields are static but not readonly, so they
    /// can be reassigned at run time.
    /// </summary>
    public static class MessageType
    {
        public static string Warning = "warning";
        public static string Ad = "ad";
        public static string Info = "info";
        public static string Payment = "payment";
        /// <summary>
        /// Matched as exact wire text, so it must stay as written.
        /// </summary>
        public static string UpgradeToPro = "opgrade_to_pro";
        public static string Limit = "limit";
        public static string Closable = "closable";
        /// <summary>
        /// Contains a space, unlike the other values, so comparisons must keep it.
        /// </summary>
        public static string NonClosable = "non closable";
    }

    /// <summary>
    /// Wire values for BrariVoMessage.ViewType.
    /// </summary>
    public static class MessageViewType
    {
        public static string Once = "once";
        public static string Always = "always";
    }

    /// <summary>
    /// Trigger names; no BrariVoMessage member holds them, and like the other classes here the
    /// fields can be reassigned.
    /// </summary>
    public static class MessageTrigger
    {
        public static string Send = "send";
        public static string Receive = "receive";
        public static string Dismiss = "dismiss";
        public static string Click = "click";
        public static string Disable = "disable";
    }
}
