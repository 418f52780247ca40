using System.Collections.Generic;
using BrariVo.Common.Model;
using ZalbeVo;

// The namespace its callers (BrariVo.UI DropSecurityViewModel, BrariVo.UI.Viewer MainViewModel) import.
namespace BrariVo.UI.AppLogic.Restrictions
{
    /// <summary>
    /// Builds the view model of one access option from the server's security answer, by the
    /// option's type: "password", "members", anything else a plain option.
    /// </summary>
    public class DropRestrictionFactory
    {
        public const string PasswordType = "password";
        public const string MembersType = "members";

        public DropRestriction Get(BrariVoDropSecurityOption option, BrariVoDropSecurity security)
        {
            switch (option.Type)
            {
                case PasswordType:
                    // The drop already has a password when this option is the current one.
                    return new DropPasswordRestriction(option.Name, option.Label, security.CurrentOption == option.Name);
                case MembersType:
                    return new DropMemberRestriction(option.Name, option.Label, security.Users ?? new List<string>());
                default:
                    return new DropRestriction(option.Name, option.Label);
            }
        }
    }
}
