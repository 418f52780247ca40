/*
 * Maps a comment between JSON and .NET types: the raw "created_at" text sits in a private string,
 * filled from CreatedAt before serialization and parsed back into CreatedAt after deserialization.
 */
using System;
using System.Globalization;
using System.Runtime.Serialization;

namespace ZalbeVo
{
    [DataContract]
    public class BrariVoComment : BrariVoJsonBase
    {
        /// <summary>
        /// Public field, still serialized; it stays 0 when the payload has no "id".
        /// </summary>
        [DataMember(Name = "id")]
        public int Id = 0;

        [DataMember(Name = "user")]
        public string Author { get; set; }

        [DataMember(Name = "content")]
        public string Body { get; set; }

        [DataMember(Name = "created_at")]
        private string _CreatedAt;
        /// <summary>
        /// Not a data member itself; it travels only through _CreatedAt.
        /// </summary>
        public DateTime CreatedAt { get; set; }

        [DataMember(Name = "parent_id")]
        public string ParentId { get; set; }

        /// <summary>
        /// Copies author, body, time and parent; the clone keeps Id at 0.
        /// </summary>
        public BrariVoComment Clone()
        {
            BrariVoComment clone = new BrariVoComment()
            {
                Author = this.Author,
                Body = this.Body,
                CreatedAt = this.CreatedAt,
                ParentId = this.ParentId
            };
            return clone;
        }

        [OnSerializing()]
        private void OnSerializing(StreamingContext context)
        {
            _CreatedAt = DateTimeToUnixTimestamp(CreatedAt);
        }

        /// <summary>
        /// A missing "created_at" gives DateTime.MinValue. Numeric text is read as a Unix timestamp
        /// in seconds; otherwise DateTime.Parse throws on text it cannot read.
        /// </summary>
        [OnDeserialized()]
        private void OnDeserializing(StreamingContext context)
        {
            // Runs once the other members are filled, so _CreatedAt already holds the wire text.
            if (_CreatedAt == null)
            {
                CreatedAt = default(DateTime);
            }
            else
            {
                double unixSeconds;
                // Float style with invariant culture accepts decimals and exponents: "1.5e3"
                // becomes 1500 seconds, 25 minutes after the Unix epoch in UTC, and that is then
                // converted to local time.
                if (double.TryParse(_CreatedAt, NumberStyles.Float, CultureInfo.InvariantCulture, out unixSeconds))
                {
                    CreatedAt = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(unixSeconds).ToLocalTime();
                }
                else
                {
                    CreatedAt = DateTime.Parse(_CreatedAt);
                }
            }
        }
    }
}
