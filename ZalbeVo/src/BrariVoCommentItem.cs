/*
 * One comment under the "comment" key; null when the key is absent.
 */
using System.Xml.Serialization;
using System.Runtime.Serialization;

namespace ZalbeVo
{
    [DataContract]
    public class BrariVoCommentItem : BrariVoJsonBase
    {
        [DataMember(Name = "comment")]
        public BrariVoComment Comment { get; set; }
    }
}
