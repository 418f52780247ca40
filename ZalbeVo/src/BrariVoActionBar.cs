/*
 * Data contract for an action bar payload: images, team and user links, a call to action with its
 * text and URL, a user type, an action and a memberships link, plus a nested block of campaign
 * tracking values.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace ZalbeVo
{
    [DataContract]
    public class BrariVoActionBar
    {
        /// <summary>
        /// "img" and "img_url" are separate keys, so Image and ImageUrl are filled independently.
        /// </summary>
        [DataMember(Name = "img")]
        public string Image { get; set; }

        [DataMember(Name = "img_url")]
        public string ImageUrl { get; set; }

        [DataMember(Name = "team_name")]
        public string TeamName { get; set; }

        [DataMember(Name = "team_slug")]
        public string TeamSlug { get; set; }

        [DataMember(Name = "team_name_url")]
        public string TeamNameUrl { get; set; }

        [DataMember(Name = "user_name_url")]
        public string UserNameUrl { get; set; }

        [DataMember(Name = "cta_text")]
        public string CtaText { get; set; }

        [DataMember(Name = "cta_url")]
        public string CtaUrl { get; set; }

        [DataMember(Name = "user_type")]
        public string UserType { get; set; }

        [DataMember(Name = "action")]
        public string Action { get; set; }

        [DataMember(Name = "memberships_url")]
        public string MembershipsUrl { get; set; }

        /// <summary>
        /// Null when the payload has no "tracking_params"; otherwise a BrariVoActionBarTracking
        /// read from the nested object.
        /// </summary>
        [DataMember(Name = "tracking_params")]
        public BrariVoActionBarTracking TrackingParams { get; set; }
    }

    /// <summary>
    /// Campaign name, source, medium and term, plus plan and subscription type, all kept as plain
    /// strings with no parsing.
    /// </summary>
    [DataContract]
    public class BrariVoActionBarTracking
    {
        [DataMember(Name = "campaign_name")]
        public string CampaignName { get; set; }

        [DataMember(Name = "campaign_source")]
        public string CampaignSource { get; set; }

        [DataMember(Name = "campaign_medium")]
        public string CampaignMedium { get; set; }

        [DataMember(Name = "campaign_term")]
        public string CampaignTerm { get; set; }

        [DataMember(Name = "plan")]
        public string Plan { get; set; }

        [DataMember(Name = "user_subscription_type")]
        public string UserSubscriptionType { get; set; }
    }
}
