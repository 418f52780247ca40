using System;
using System.Threading.Tasks;
using BrariVo.Data.Exceptions;
using BrariVo.Data.Services;
using ZalbeVo;
using Xunit;

namespace BrariVo.Tests.Data
{
    /// <summary>
    /// ServiceBase reached through the BrariVo.Data services against a local API host.
    /// </summary>
    [Collection("ServiceLocator")]
    public class ServiceBaseTests : IDisposable
    {
        readonly LocalApi _api = new LocalApi();

        public void Dispose() => _api.Dispose();

        [Fact]
        public async Task GetItemsAsync_ReadsItemsByTheirJsonNames()
        {
            _api.Body = @"[{""id"":7,""href"":""" + _api.Url + @"api/items/7"",""name"":""shot.png"",""file_name"":""shot.png"",
                ""url"":""" + _api.Url + @"d/abc"",""share_url"":""" + _api.Url + @"api/items/7/share"",""comments_url"":""" + _api.Url + @"api/items/7/comments"",
                ""created_at"":""2020-01-02T03:04:05Z"",""deleted_at"":null,""expires_after_views"":5,""private"":true,""favorite"":true,
                ""password_protected"":true,""item_type"":""image"",""comments_count"":2,""view_counter"":9}]";

            var items = await new ItemService(_api).GetItemsAsync(20, 2);

            Assert.Equal("GET /items?per_page=20&page=2", _api.LastRequest);
            Assert.Equal("Token token=token-1", _api.LastAuthorization);
            var item = Assert.Single(items);
            Assert.Equal(7L, item.Id);
            Assert.Equal(_api.Url + "api/items/7", item.Href);
            Assert.Equal("shot.png", item.FileName);
            Assert.Equal("abc", item.GetSlug());
            Assert.Equal(_api.Url + "api/items/7/share", item.DropShareUrl);
            Assert.Equal(_api.Url + "api/items/7/comments", item.CommentsUrl);
            Assert.Equal(new DateTime(2020, 1, 2, 3, 4, 5, DateTimeKind.Utc), item.CreatedAt.Value.ToUniversalTime());
            Assert.Null(item.DeletedAt);
            Assert.Equal(5, item.ExpiresAfterViews);
            Assert.True(item.Private && item.Favorite && item.IsPasswordProtected && !item.Restricted);
            Assert.Equal(BrariVoItemType.Image, item.ItemType);
            Assert.Equal(2, item.Comments);
            Assert.Equal(9, item.ViewCounter);
        }

        [Theory]
        [InlineData(404, typeof(BrariVoNotFoundException))]
        [InlineData(401, typeof(BrariVoAccessDeniedException))]
        [InlineData(403, typeof(BrariVo.Data.Exceptions.BrariVoForbiddenException))]
        [InlineData(400, typeof(BrariVoBadRequestException))]
        [InlineData(500, typeof(BrariVoInvalidDataException))]
        public async Task ErrorStatus_ThrowsItsTypedException(int status, Type expected)
        {
            _api.Status = status;

            var ex = await Assert.ThrowsAnyAsync<Exception>(() => new ItemService(_api).GetItemsAsync());

            Assert.IsType(expected, ex);
            if (status == 400)
            {
                Assert.Equal("items", ex.Data["endpoint"]);
            }
        }

        [Theory]
        [InlineData(@"{""error"":""update required""}", "Update required")]
        [InlineData("", "Your app version is no longer supported. Please update.")]
        public async Task Gone_ThrowsOutdatedAppVersionWithServerOrFallbackText(string body, string message)
        {
            _api.Status = 410;
            _api.Body = body;

            var ex = await Assert.ThrowsAsync<BrariVoOutdatedAppVersionException>(() => new ItemService(_api).GetItemsAsync());

            Assert.Equal(message, ex.Message);
        }

        [Fact]
        public async Task NoAnswer_ThrowsConnectionException()
        {
            var service = new ItemService(_api);
            _api.Dispose();

            await Assert.ThrowsAsync<BrariVoConnectionException>(() => service.GetItemsAsync());
        }

        [Fact]
        public async Task EmptyBody_IsAcceptedOnlyFromSupportResetAndCommentDeletion()
        {
            await new SupportService(_api).GetSupport("a@b.example", "help");
            Assert.Equal("POST /contact/support", _api.LastRequest);
            await new AccountService(_api).ForgotPasswordAsync("a@b.example");
            Assert.Equal("POST /reset", _api.LastRequest);
            var item = new BrariVoItem { CommentsUrl = _api.Url + "api/items/7/comments" };
            await new CommentService(_api).DeleteCommentAsync(item, new BrariVoComment { Id = 5 });
            Assert.Equal("DELETE /api/items/7/comments/5", _api.LastRequest);

            var ex = await Assert.ThrowsAsync<BrariVoInvalidDataException>(() => new ItemService(_api).GetItemsAsync());
            Assert.Equal("[empty]", ex.Data["data_received"]);
        }

        [Fact]
        public async Task UnreadableBody_ThrowsInvalidData()
        {
            _api.Body = "<html>oops</html>";

            var ex = await Assert.ThrowsAsync<BrariVoInvalidDataException>(() => new ItemService(_api).GetItemsAsync());

            Assert.Equal("<html>oops</html>", ex.Data["data_received"]);
        }
    }
}
