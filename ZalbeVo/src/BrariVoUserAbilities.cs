using System.Runtime.Serialization;

namespace ZalbeVo
{
    /// <summary>
    /// What the account may do with its drops; a missing key reads as false.
    /// </summary>
    [DataContract]
    public class BrariVoUserAbilities
    {
        [DataMember(Name = "comment")]
        public bool Comment { get; set; }

        [DataMember(Name = "restrict")]
        public bool Restrict { get; set; }

        [DataMember(Name = "annotate")]
        public bool Annotate { get; set; }
    }
}
