/*
 * Adds a bookmark to the signed-in account by POSTing its URL and name to items.
 */
using System.Threading.Tasks;
using BrariVo.Data.Core;
using RestSharp;

namespace BrariVo.Data.Services
{
    public class BookmarkService : AuthorizedServiceBase, IBookmarkService
    {
        public BookmarkService(IBrariVoContextLocator contextLocator)
            : base(contextLocator)
        {
        }

        public Task AddBookmark(string url, string name = null)
        {
            // A null, empty or whitespace name falls back to the URL, so the item is then named by
            // its URL.
            var content = new { item = new { url = url.ToString(), name = string.IsNullOrWhiteSpace(name) ? url : name } };
            return ExecuteAsync<object>("items", Method.POST, content);
        }
    }
}
