/*
 * Access settings: the allowed user names, the option in force under "current_option", and the
 * available options, each with a name, a display label and a type.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace ZalbeVo
{
    [DataContract]
    public class BrariVoDropSecurity : BrariVoJsonBase
    {
        [DataMember(Name = "users")]
        public List<string> Users { get; set; }

        /// <summary>
        /// Plain text; nothing here checks that it matches a Name in Options.
        /// </summary>
        [DataMember(Name = "current_option")]
        public string CurrentOption { get; set; }

        [DataMember(Name = "options")]
        public List<BrariVoDropSecurityOption> Options { get; set; }
    }

    [DataContract]
    public class BrariVoDropSecurityOption
    {
        [DataMember(Name = "name")]
        public string Name { get; set; }

        [DataMember(Name = "label")]
        public string Label { get; set; }

        [DataMember(Name = "type")]
        public string Type { get; set; }
    }
}
