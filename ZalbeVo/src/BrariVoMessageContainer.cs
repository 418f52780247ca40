/*
 * Groups four limit messages, for a file that is too large, too many files, a blocked file type
 * and an unconfirmed user; each absent key leaves its property null.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace ZalbeVo
{
    [DataContract]
    public class BrariVoMessageContainer
    {
        [DataMember(Name = "file_too_large")]
        public BrariVoLimitMessage FileToLarge { get; set; }

        [DataMember(Name = "too_many_files")]
        public BrariVoLimitMessage TooManyFiles { get; set; }

        [DataMember(Name = "blocked_file_type")]
        public BrariVoLimitMessage BlockedFileType { get; set; }

        [DataMember(Name = "unconfirmed_user")]
        public BrariVoLimitMessage UnconfirmedUser { get; set; }
    }
}
