/*
 * Data contracts for achievement data: BrariVoAchievements holds the list under "achievements" and
 * the one in progress under "current_achievement", each member bound by its DataMember name.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace ZalbeVo
{
    /// <summary>
    /// Achievement entry, listed under BrariVoAchievements.All, with a done flag per named
    /// achievement.
    /// </summary>
    [DataContract]
    public class BrariVoAchievement
    {
        [DataMember(Name = "title")]
        public string Title { get; set; }

        [DataMember(Name = "done")]
        public bool Done { get; set; }

        [DataMember(Name = "name")]
        public string Name { get; set; }
    }

    /// <summary>
    /// Describes the current achievement with a title, a message, image and action links, a type
    /// name and a whole-number completion percentage.
    /// </summary>
    [DataContract]
    public class BrariVoCurrentAchievement
    {
        [DataMember(Name = "title")]
        public string Title { get; set; }

        [DataMember(Name = "message")]
        public string Message { get; set; }

        [DataMember(Name = "image_url")]
        public string ImageUrl { get; set; }

        [DataMember(Name = "action_url")]
        public string ActionUrl { get; set; }

        [DataMember(Name = "type_name")]
        public string TypeName { get; set; }

        [DataMember(Name = "percent_completed")]
        public int PercentCompleted { get; set; }
    }

    [DataContract]
    public class BrariVoAchievements
    {
        /// <summary>
        /// Stays null when the key is missing, because the data contract serializer does not make
        /// an empty list.
        /// </summary>
        [DataMember(Name = "achievements")]
        public List<BrariVoAchievement> All { get; set; }

        [DataMember(Name = "current_achievement")]
        public BrariVoCurrentAchievement Current { get; set; }
    }
}
