/*
 * Adds "slug" to the new-item fields; IsRequired makes deserialization throw when slug is missing.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace ZalbeVo
{
    [DataContract]
    public class BrariVoEditItem : BrariVoNewItem
    {
        [DataMember(Name = "slug", IsRequired = true)]
        public string Slug { get; set; }
    }
}
