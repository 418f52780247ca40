/*
 * Adds a bookmark for a URL; the name is null when omitted.
 */
using System.Threading.Tasks;
using BrariVo.Data.Core;

namespace BrariVo.Data.Services
{
    public interface IBookmarkService
    {
        Task AddBookmark(string url, string name = null);
    }
}
