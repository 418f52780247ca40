/*
 * Carries an expiry date under "expires_at" and a view count under "expires_after_views"; the date
 * is written as text into a private property just before serialization.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace ZalbeVo
{
    [DataContract]
    public class BrariVoDropExpiresAt : BrariVoJsonBase
    {
        [DataMember(Name = "expires_at")]
        private string _ExpiresAt { get; set; }
        public DateTime? ExpiresAt { get; set; }
        [DataMember(Name = "expires_after_views")]
        public int? ExpiresAfterViews { get; set; }

        [OnSerializing()]
        private void OnSerializing(StreamingContext context)
        {
            if (this.ExpiresAt.HasValue)
            {
                // Round-trip "o" format; a null ExpiresAt leaves the text unchanged.
                _ExpiresAt = ExpiresAt.Value.ToString("o", System.Globalization.CultureInfo.InvariantCulture);
            }
        }
    }
}
