using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using ZalbeVo;
using Xunit;

namespace BrariVo.Tests.Data
{
    public class ModelJsonTests
    {
        [Fact]
        public void Account_IsReadWithItsTeamAndSocketChannels()
        {
            var user = JsonConvert.DeserializeObject<BrariVoUser>(@"{""id"":42,""email"":""a@b.example"",
                ""team"":{""slug"":""crew"",""req_formatted_team_id"":""team_9""},
                ""socket"":{""auth_url"":""http://127.0.0.1/pusher/auth"",""channels"":{""items"":""private-items_42"",""user"":""private-user_42""}}}");

            Assert.Equal(42, user.ID);
            Assert.Equal("a@b.example", user.Email);
            Assert.Equal("crew", user.Team.Slug);
            Assert.Equal("team_9", user.Team.ReqFormattedTeamId);
            Assert.Equal("http://127.0.0.1/pusher/auth", user.Socket.AuthUrl);
            Assert.Equal("private-items_42", user.Socket.Channels.items);
            Assert.Equal("private-user_42", user.Socket.Channels.user);
        }

        [Fact]
        public void V3Listing_MapsLinksAndData()
        {
            var listing = JsonConvert.DeserializeObject<BrariVoItemApiV3Collection>(@"{""collection"":{""items"":[{
                ""href"":""http://127.0.0.1/drops/7"",
                ""links"":[{""rel"":""canonical"",""href"":""http://127.0.0.1/d/abc""},{""rel"":""download"",""href"":""http://127.0.0.1/d/abc/dl""},
                           {""rel"":""comments"",""href"":""http://127.0.0.1/drops/7/comments""}],
                ""data"":[{""name"":""id"",""value"":7},{""name"":""name"",""value"":""shot.png""},{""name"":""favorite"",""value"":true},
                          {""name"":""private"",""value"":""false""},{""name"":""password_protected"",""value"":true},
                          {""name"":""views"",""value"":12},{""name"":""created"",""value"":""2020-01-02T03:04:05Z""},
                          {""name"":""expires_after_views"",""value"":""many""}]}]}}");

            var item = Assert.Single(listing.GetItems());

            Assert.Equal("http://127.0.0.1/drops/7", item.Href);
            Assert.Equal("http://127.0.0.1/d/abc", item.Url);
            Assert.Equal("http://127.0.0.1/d/abc/dl", item.DownloadUrl);
            Assert.Equal("http://127.0.0.1/d/abc/dl", item.RemoteUrl);
            Assert.Equal("http://127.0.0.1/drops/7/comments", item.CommentsUrl);
            Assert.Equal(string.Empty, item.ThumbnailUrl);
            Assert.Equal(7L, item.Id);
            Assert.Equal("shot.png", item.Name);
            Assert.True(item.Favorite);
            Assert.False(item.Private);
            Assert.True(item.IsPasswordProtected);
            Assert.Equal(12, item.ViewCounter);
            Assert.Equal(DateTime.Parse("2020-01-02T03:04:05Z"), item.CreatedAt);
            Assert.Null(item.ExpiresAfterViews);
        }

        [Fact]
        public void V3Listing_WithoutCollectionOrWithBrokenItem_GivesNull()
        {
            Assert.Null(new BrariVoItemApiV3Collection().GetItems());

            var broken = new BrariVoItemApiV3Collection
            {
                collection = new BrariVoItemApiV3Collection.Collection
                {
                    items = new List<BrariVoItemApiV3Collection.Item> { new BrariVoItemApiV3Collection.Item { href = "x" } }
                }
            };
            Assert.Null(broken.GetItems());
        }
    }
}
