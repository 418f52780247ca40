/*
 * One page of comments, with the paging counters under "meta" telling which page it is and whether
 * others follow.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace ZalbeVo
{
    [DataContract]
    public class BrariVoGetCommentsResponse : BrariVoJsonBase
    {
        [DataMember(Name = "comments")]
        public List<BrariVoComment> Comments { get; set; }

        [DataMember(Name = "meta")]
        public BrariVoDataListMeta Meta { get; set; }
    }
}
