using System;
using System.Threading.Tasks;
using BrariVo.Common.ViewModel;
using Xunit;

namespace BrariVo.Tests.UI
{
    /// <summary>
    /// The field check that LoginViewModel, ForgotPasswordViewModel and InviteMemberViewModel run before
    /// sending. Those view models derive from WindowViewModelBase, whose fields name WPF types that Mono
    /// cannot load, so the rule is taken through the nearest class that loads, ValidatableViewModelBase,
    /// with a form whose Validate is written as theirs is.
    /// </summary>
    public class FieldCheckTests
    {
        [Fact]
        public async Task FailedCheck_IsFalseWithItsMessages_AndPassesOnceTheFieldIsFixed()
        {
            var form = new SignInForm();

            Assert.False(await form.Validate());
            Assert.Equal("Email cannot be empty" + Environment.NewLine + "Invalid email format", form.Messages);

            form.UserName = "ada@example.com";
            Assert.True(await form.Validate());
            Assert.Equal(string.Empty, form.Messages);
        }

        class SignInForm : ValidatableViewModelBase
        {
            public string UserName = string.Empty;

            public string Messages => ErrorsText();

            public override async Task<bool> Validate()
            {
                bool isValid = await base.Validate();

                ValidateValue("UserName", (errors) =>
                {
                    if (string.IsNullOrWhiteSpace(UserName)) errors.Add("Email cannot be empty");
                    if (UserName != null && !UserName.Contains("@")) errors.Add("Invalid email format");
                });

                return isValid && !HasErrors;
            }
        }
    }
}
