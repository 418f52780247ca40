using System.Linq;
using BrariVo.Common.Model;
using ZalbeVo;

namespace BrariVo.Common.Services
{
    /// <summary>
    /// Turns the selected access option into the body of the security update.
    /// </summary>
    public class DropRestrictionConverter
    {
        /// <summary>
        /// A password option carries the new password only while it is being edited; otherwise,
        /// like an option without settings, it sends empty settings and the server keeps what it
        /// has. A members option sends its addresses (and one still typed) with the notify flag.
        /// </summary>
        public BrariVoRestriction ToApiModel(DropRestriction restriction, BrariVoDropExpiresAt expiresAt, bool removeExpiration)
        {
            var model = new BrariVoRestriction
            {
                Option = restriction.Id,
                Settings = new BrariVoNewDropSecurity(),
                Expiration = expiresAt,
                RemoveExpiration = removeExpiration
            };

            var password = restriction as DropPasswordRestriction;
            if (password != null && password.IsEditing)
            {
                model.Settings = new BrariVoPasswordRestriction(password.Password);
            }

            var members = restriction as DropMemberRestriction;
            if (members != null)
            {
                var users = members.EmailList.Select(x => x.Email).ToList();
                if (!string.IsNullOrWhiteSpace(members.TypedEmail) && !users.Contains(members.TypedEmail.Trim()))
                    users.Add(members.TypedEmail.Trim());

                model.Settings = new BrariVoMembersRestriction(users, members.IsNotifyChecked);
            }

            return model;
        }
    }
}
