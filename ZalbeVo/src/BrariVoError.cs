/*
 * Holds the strings under "errors"; a missing key leaves Errors null.
 */
using System.Runtime.Serialization;

namespace ZalbeVo
{
    [DataContract]
    public class BrariVoError
    {
        public BrariVoError(){}

        [DataMember(Name = "errors")]
        public string[] Errors { get; set; }
    }
}
