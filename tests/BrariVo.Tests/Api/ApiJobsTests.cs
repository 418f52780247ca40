using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BrariVo.Common.Communication;
using BrariVo.Common.Configuration;
using BrariVo.Common.Data;
using BrariVo.Common.Model;
using BrariVo.Common.Services;
using BrariVo.Common.UserInterface;
using BrariVo.Data.Exceptions;
using BrariVo.Data.Model;
using BrariVo.Data.Services;
using BrariVo.Tests.Common;
using BrariVo.UI.AppLogic.Restrictions;
using BrariVo.UI.Model;
using BrariVo.UI.ViewModels;
using Xunit;
using ZalbeVo;

namespace BrariVo.Tests.Api
{
    /// <summary>
    /// The data jobs of the program, each through the classes IoC.cs joins, against the API stand-in.
    /// </summary>
    [Collection("ServiceLocator")]
    public class ApiJobsTests : IDisposable
    {
        readonly ApiApp _app = new ApiApp();
        readonly TempFolder _dir = new TempFolder("brarivo-api-files-");

        public void Dispose()
        {
            _app.Dispose();
            _dir.Dispose();
        }

        async Task<DropItem> Upload(string name, byte[] content)
        {
            var path = Path.Combine(_dir.Path, name);
            File.WriteAllBytes(path, content);
            return await _app.Get<IDropCreator>().UploadFile(path, null, UploadSource.DraggedFile);
        }

        [Fact]
        public async Task SignIn_BringsAccountPlanTeamsAndTokens_RestoresByToken_AndAWrongPasswordIsRefused()
        {
            var sessions = _app.Get<ISessionManager>();
            await Assert.ThrowsAsync<BrariVoAccessDeniedException>(() => sessions.BeginSession(ApiApp.Email, "wrong"));
            Assert.False(sessions.IsSignedIn);

            var user = (await sessions.BeginSession(" ADA@example.com ", ApiApp.Password)).Account;

            Assert.True(sessions.IsSignedIn);
            Assert.Equal(ApiApp.Email, user.Email);
            Assert.Equal("Free", user.Plan.Name);
            Assert.False(user.Plan.IsPro);
            Assert.StartsWith("analytical-engines", Assert.Single(user.Teams).Slug);
            Assert.True(user.Abilities.Comment);
            Assert.False(user.Abilities.Restrict);
            Assert.Contains("250 MB", user.LimitMessages.FileToLarge.Message);
            Assert.Equal($"private-user_{user.ID}", user.Socket.Channels.user);
            var settings = _app.Get<ISettingsProvider>();
            Assert.Equal(user.Token, settings.AuthToken);
            Assert.Equal(user.JWTToken, settings.JWTToken);
            Assert.Equal(3, user.JWTToken.Split('.').Length);
            Assert.Equal(ApiApp.Email, settings.Username);

            // The next start signs in again with the stored token.
            settings.Username = string.Empty;
            Assert.Equal(user.ID, (await sessions.RestoreSession()).Account.ID);
            Assert.Equal(ApiApp.Email, settings.Username);

            await sessions.CloseSession();
            Assert.Equal(string.Empty, settings.Username);
        }

        [Fact]
        public async Task UploadedFile_IsListed_AndItsFileAndThumbnailAreCached()
        {
            await _app.SignIn();
            var png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg==");

            var drop = await Upload("shot.png", png);

            Assert.NotEqual(0, drop.Data.Id);
            Assert.True(drop.Data.IsImage);
            Assert.Equal("DraggedFile", drop.Data.Source);
            var listed = Assert.Single(await _app.Get<IItemService>().GetItemsAsync(10, 1));
            Assert.Equal(drop.Data.Href, listed.Href);

            var cache = _app.Get<IDropContentCacheService>();
            var item = new DropItem(listed) { ThumbnailPath = cache.GetThumbnailPath(listed) };
            try
            {
                Assert.True(await cache.CacheFile(item));
                await _app.Get<IFileDownloader>().DownloadThumbnail(item);
                Assert.Equal(png, File.ReadAllBytes(item.CachePath));
                Assert.Equal(png, File.ReadAllBytes(item.ThumbnailPath));
            }
            finally
            {
                File.Delete(item.ThumbnailPath);
                if (item.CachePath != null)
                    Directory.Delete(Path.GetDirectoryName(item.CachePath), true);
            }
        }

        [Fact]
        public async Task UploadsOneAfterAnother_EachReleaseTheirConnectionToTheUploadHost()
        {
            await _app.SignIn();
            for (var i = 0; i < 3; i++)
            {
                var upload = Upload($"{i}.txt", new byte[] { (byte)i });
                Assert.Same(upload, await Task.WhenAny(upload, Task.Delay(TimeSpan.FromSeconds(20))));
                Assert.NotEqual(0, upload.Result.Data.Id);
            }
        }

        [Fact]
        public async Task NoteAndBookmark_BecomeDrops_ListedNewestFirstByPage()
        {
            await _app.SignIn();
            var creator = _app.Get<IDropCreator>();

            var note = await creator.UploadText("Buy milk", "groceries.txt");
            // A blank name takes a time-stamped one and still replaces the drop it is given.
            Assert.Equal(note.Data.Id, (await creator.UploadText("Buy bread", " ", note.Data)).Data.Id);
            await creator.AddBookmark("https://example.org/article");

            var items = await _app.Get<IItemService>().GetItemsAsync();
            Assert.Equal(2, items.Count);
            Assert.Equal(BrariVoItemType.Text, items.Single(x => x.Id == note.Data.Id).ItemType);
            var bookmark = items.Single(x => x.ItemType == BrariVoItemType.Bookmark);
            Assert.Equal("https://example.org/article", bookmark.RemoteUrl);
            Assert.Equal("https://example.org/article", bookmark.Name);
            Assert.Equal(note.Data.Id, Assert.Single(await _app.Get<IItemService>().GetItemsAsync(1, 2)).Id);
        }

        [Fact]
        public async Task RenameAndPrivacy_AreReadBack_AndADeletedDropLeavesTheList()
        {
            await _app.SignIn();
            var items = _app.Get<IItemService>();
            var drop = (await Upload("a.txt", new byte[] { 65 })).Data;

            await items.RenameAsync(drop, "Renamed");
            await items.SetPrivacyAsync(drop, true);
            var read = await items.GetItemAsync(drop.Href);
            Assert.Equal("Renamed", read.Name);
            Assert.True(read.Private);
            await Assert.ThrowsAsync<BrariVoBadRequestException>(() => items.RenameAsync(drop, " "));

            var deleted = await items.DeleteAsync(read);
            Assert.NotNull(deleted.DeletedAt);
            Assert.Empty(await items.GetItemsAsync());
            await Assert.ThrowsAsync<BrariVoNotFoundException>(() => items.GetItemAsync(drop.Href));
        }

        [Fact]
        public async Task SecurityAndExpiry_AreSetReadBackAndRemoved()
        {
            await _app.SignIn();
            var security = _app.Get<ISecurityServiceWrapper>();
            var drop = await Upload("secret.txt", new byte[] { 1, 2 });
            var current = await security.GetSecurity(drop);
            Assert.Equal("public", current.CurrentOption);

            var password = (DropPasswordRestriction)new DropRestrictionFactory().Get(current.Options.Single(o => o.Type == "password"), current);
            await Assert.ThrowsAsync<BrariVoBadRequestException>(() => security.UpdateSecurity(drop, password, null, false));
            password.IsEditing = true;
            password.Password = "open sesame";
            await security.UpdateSecurity(drop, password, new CustomAutoDestroy { Time = 2, PeriodType = PeriodType.Days }, false);

            Assert.Equal("password", (await security.GetSecurity(drop)).CurrentOption);
            var item = await _app.Get<IItemService>().GetItemAsync(drop.Data.Href);
            Assert.True(item.IsPasswordProtected);
            Assert.InRange(item.ExpiresAt.Value.ToUniversalTime(), DateTime.UtcNow.AddDays(2).AddMinutes(-5), DateTime.UtcNow.AddDays(2));

            await security.UpdateSecurity(drop, new DropRestriction("public", "Anyone"), null, true);
            item = await _app.Get<IItemService>().GetItemAsync(drop.Data.Href);
            Assert.False(item.IsPasswordProtected);
            Assert.Null(item.ExpiresAt);

            // Cancel marks the expiry for removal; a timed option picked after it is applied instead.
            var expiry = _app.Get<DropExpirationViewModel>();
            expiry.MarkToRemove = true;
            expiry.SelectedOption = expiry.Options.OfType<DropExpirationTimeItem>().First();
            Assert.False(expiry.MarkToRemove);
        }

        [Fact]
        public async Task ShareByEmail_AndCommentsPostedListedDeleted()
        {
            await _app.SignIn();
            var drop = await Upload("talk.txt", new byte[] { 7 });
            var share = _app.Get<IShareService>();
            await share.Share(drop.Data, new[] { " bob@example.com ", "bob@example.com", "" }, "Have a look");
            await Assert.ThrowsAsync<BrariVoBadRequestException>(() => share.Share(drop.Data, new[] { "not an address" }, null));

            var comments = _app.Get<ICommentServiceWrapper>();
            var posted = await comments.CreateCommentAsync(drop, "First!");
            await comments.CreateCommentAsync(drop, "Second");
            Assert.Equal(ApiApp.Email, posted.Data.Author);

            var page = await comments.GetCommentsAsync(drop, 2, 1);
            Assert.Equal("Second", Assert.Single(page.Comments).Data.Body);
            Assert.Equal(2, page.Count);
            Assert.Equal(1, page.PreviousPage);
            Assert.Null(page.NextPage);

            await comments.DeleteCommentAsync(drop, posted);
            Assert.Equal("Second", Assert.Single((await comments.GetCommentsAsync(drop)).Comments).Data.Body);
        }

        [Fact]
        public async Task TeamInvitePlansServerMessagesAndSupport()
        {
            var user = (await _app.SignIn()).Account;

            var invitation = await _app.Get<ITeamService>().InviteMember(user.Teams[0], "grace@example.com");
            Assert.Equal("pending", invitation.State);
            Assert.Equal("grace@example.com", invitation.Email);
            await Assert.ThrowsAsync<BrariVoNotFoundException>(() => _app.Get<ITeamService>().InviteMember(new BrariVoTeam { Slug = "nobody" }, "x@example.com"));

            var plans = _app.Get<IPlanService>();
            Assert.Contains(await plans.GetPlans(), p => p.IsPro);
            Assert.Equal(user.Plan.Name, (await plans.GetPlan()).Name);

            _app.Server.AddMessage(ApiApp.Email, "Maintenance", "Back at noon");
            var messages = _app.Get<IServerMessageService>();
            var message = Assert.Single(await messages.GetMessagesAsync());
            Assert.Equal("Back at noon", message.Body);
            Assert.Equal(MessageTrigger.Receive, (await messages.MessageReceiveAsync(message)).State);
            Assert.Equal(MessageTrigger.Click, (await messages.MessageClickedAsync(message)).State);
            await messages.MessageDismissAsync(message);
            Assert.Empty(await messages.GetMessagesAsync());

            await _app.Get<ISupportService>().GetSupport(ApiApp.Email, "The tray icon is gone");
            await Assert.ThrowsAsync<BrariVoBadRequestException>(() => _app.Get<ISupportService>().GetSupport(ApiApp.Email, ""));
        }

        [Fact]
        public async Task PasswordResetRegistrationConfirmationAndSso_WithoutSignIn()
        {
            var accounts = _app.Get<IAccountService>();
            var host = _app.Server.BaseUrl;

            await accounts.ForgotPasswordAsync(ApiApp.Email);
            await Assert.ThrowsAsync<BrariVoNotFoundException>(() => accounts.ForgotPasswordAsync("nobody@example.com"));
            await accounts.CreateAccountAsync("new@example.com", "pw");
            await Assert.ThrowsAsync<BrariVoBadRequestException>(() => accounts.CreateAccountAsync("new@example.com", "pw"));
            await accounts.ResentConfirmationEmail("new@example.com", host);
            await Assert.ThrowsAsync<BrariVoBadRequestException>(() => accounts.ResentConfirmationEmail(ApiApp.Email, host));

            var authorization = _app.Get<AuthorizationService>();
            await Assert.ThrowsAsync<BrariVoAccessDeniedException>(() => authorization.GetSSOUrl("someone@corp.example", host));
            _app.Server.AddSsoDomain("corp.example");
            Assert.Contains("corp.example", await authorization.GetSSOUrl("someone@corp.example", host));
        }

        [Fact]
        public async Task Collections_AreMadeFilledRenamedAndEmptied()
        {
            await _app.SignIn();
            var slug = (await Upload("c.txt", new byte[] { 3 })).Data.GetSlug();
            var collections = _app.Get<CollectionsService>();

            var made = await collections.CreateCollection("Trips \"2024\"", false);
            Assert.Single(await collections.AddItemToCollection(made.id, slug));
            var renamed = await collections.UpdateCollection(made.id, "Trips", true);
            Assert.True(renamed.is_public);
            Assert.Equal("Trips", Assert.Single(await collections.ListCollections()).name);

            Assert.Empty(await collections.RemoveItemFromCollection(made.id, slug));
        }
    }
}
