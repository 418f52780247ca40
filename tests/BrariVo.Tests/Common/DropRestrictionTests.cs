using System;
using System.Collections.Generic;
using System.Linq;
using BrariVo.Common.Model;
using BrariVo.Common.Services;
using BrariVo.UI.AppLogic.Restrictions;
using Newtonsoft.Json;
using ZalbeVo;
using Xunit;

namespace BrariVo.Tests.Common
{
    /// <summary>
    /// The security window's path: the server's answer through DropRestrictionFactory, the chosen
    /// option back through DropRestrictionConverter.
    /// </summary>
    public class DropRestrictionTests
    {
        static readonly BrariVoDropSecurity Security = JsonConvert.DeserializeObject<BrariVoDropSecurity>(
            @"{""users"":[""ann@example.com""],""current_option"":""password"",""options"":[
                {""name"":""public"",""label"":""Anyone with the link"",""type"":""public""},
                {""name"":""password"",""label"":""Password"",""type"":""password""},
                {""name"":""members"",""label"":""Only these people"",""type"":""members""}]}");

        static List<DropRestriction> Options()
        {
            var factory = new DropRestrictionFactory();
            return Security.Options.Select(x => factory.Get(x, Security)).ToList();
        }

        [Fact]
        public void FactoryBuildsOneRestrictionPerOptionByType()
        {
            var options = Options();

            Assert.Equal(new[] { "public", "password", "members" }, options.Select(x => x.Id));
            Assert.Equal("Anyone with the link", options[0].Title);
            Assert.Equal(typeof(DropRestriction), options[0].GetType());
            // The current option is the password one, so the drop already has a password.
            Assert.True(((DropPasswordRestriction)options[1]).HadPassword);
            Assert.Equal(new[] { "ann@example.com" }, ((DropMemberRestriction)options[2]).EmailList.Select(x => x.Email));
        }

        [Fact]
        public void ConverterSendsTheChosenOptionWithItsSettingsAndExpiry()
        {
            var options = Options();
            var converter = new DropRestrictionConverter();
            var expiry = new BrariVoDropExpiresAt { ExpiresAfterViews = 5 };

            var members = (DropMemberRestriction)options[2];
            members.TypedEmail = "bob@example.com";
            members.IsNotifyChecked = false;
            var body = converter.ToApiModel(members, expiry, false);
            Assert.Equal("members", body.Option);
            Assert.Same(expiry, body.Expiration);
            var users = (BrariVoMembersRestriction)body.Settings;
            Assert.Equal(new[] { "ann@example.com", "bob@example.com" }, users.Users);
            Assert.False(users.Notify);

            // A kept password sends no password; a new one is sent while it is being edited.
            var password = (DropPasswordRestriction)options[1];
            Assert.IsType<BrariVoNewDropSecurity>(converter.ToApiModel(password, null, true).Settings);
            password.IsEditing = true;
            password.Password = "s3cret";
            var changed = converter.ToApiModel(password, null, true);
            Assert.Equal("s3cret", ((BrariVoPasswordRestriction)changed.Settings).Password);
            Assert.True(changed.RemoveExpiration);
            Assert.Null(changed.Expiration);
        }
    }
}
