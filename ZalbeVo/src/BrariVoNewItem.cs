using System;
using System.Runtime.Serialization;

namespace ZalbeVo
{
    /// <summary>
    /// Upload ticket: the account's upload limits, the URL the file is posted to and the signed
    /// form fields that go with it.
    /// </summary>
    [DataContract]
    public class BrariVoNewItem
    {
        [DataMember(Name = "url")]
        public string Url { get; set; }

        [DataMember(Name = "blocked_file_type")]
        public bool BlockedFileType { get; set; }

        /// <summary>
        /// Null when the account has no upload count limit.
        /// </summary>
        [DataMember(Name = "uploads_remaining")]
        public int? UploadsRemaining { get; set; }

        [DataMember(Name = "hard_limit_reached")]
        public bool HardLimitReached { get; set; }

        /// <summary>
        /// In bytes; 0 means no size limit.
        /// </summary>
        [DataMember(Name = "maximum_upload_size")]
        public long MaximumUploadSize { get; set; }

        [DataMember(Name = "params")]
        public BrariVoNewItemParams Params { get; set; }

        /// <summary>
        /// Url with an "http://" start turned into "https://"; other text is returned as it is.
        /// </summary>
        public string GetUrlHttpsForced()
        {
            if (Url != null && Url.StartsWith("http://", StringComparison.OrdinalIgnoreCase))
            {
                return "https://" + Url.Substring("http://".Length);
            }

            return Url;
        }

        /// <summary>
        /// Signed form fields of the upload; the lowercase names match the JSON keys.
        /// </summary>
        [DataContract]
        public class BrariVoNewItemParams
        {
            [DataMember(Name = "signature")]
            public string signature { get; set; }

            [DataMember(Name = "acl")]
            public string acl { get; set; }

            [DataMember(Name = "policy")]
            public string policy { get; set; }

            [DataMember(Name = "success_action_redirect")]
            public string success_action_redirect { get; set; }

            [DataMember(Name = "key")]
            public string key { get; set; }

            [DataMember(Name = "AWSAccessKeyId")]
            public string AWSAccessKeyId { get; set; }
        }
    }
}
