/*
 * Paging counters of a list response; NextPage and PreviousPage are nullable so a JSON null stays
 * null, while the plain int members read 0 when their keys are missing.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace ZalbeVo
{
    [DataContract]
    public class BrariVoDataListMeta
    {
        [DataMember(Name = "count")]
        public int Count { get; set; }

        [DataMember(Name = "current_page")]
        public int CurrentPage { get; set; }

        [DataMember(Name = "per_page")]
        public int PerPage { get; set; }

        [DataMember(Name = "next_page")]
        public int? NextPage { get; set; }

        [DataMember(Name = "previous_page")]
        public int? PreviousPage { get; set; }

        [DataMember(Name = "last_page")]
        public int LastPage { get; set; }
    }
}
