using System.Runtime.Serialization;

namespace ZalbeVo
{
    /// <summary>
    /// The account's plan. The recording limits are in seconds; null or 0 means no limit.
    /// </summary>
    [DataContract]
    public class BrariVoPlan
    {
        [DataMember(Name = "name")]
        public string Name { get; set; }

        [DataMember(Name = "is_pro")]
        public bool IsPro { get; set; }

        [DataMember(Name = "recording_limit")]
        public int? RecordingLimit { get; set; }

        [DataMember(Name = "gif_recording_limit")]
        public int? GifRecordingLimit { get; set; }
    }
}
