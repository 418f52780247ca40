/*
 * Async comment operations on a drop: list comments page by page, then create, update and delete
 * single comments.
 */
using System.Net.WebSockets;
using System.Threading.Tasks;
using BrariVo.Common.Model;

namespace BrariVo.Common.Services
{
    public interface ICommentServiceWrapper
    {
        /// <summary>
        /// page and perPage are nullable, so either can be left out; the other overloads take just
        /// a page number or no paging at all.
        /// </summary>
        Task<CommentsListContext> GetCommentsAsync(DropItem drop, int? page, int? perPage);
        Task<CommentsListContext> GetCommentsAsync(DropItem drop, int pageNumber);
        Task<CommentsListContext> GetCommentsAsync(DropItem drop);
        Task<CommentItem> CreateCommentAsync(DropItem drop, string commentBody);
        Task<CommentItem> UpdateCommentAsync(CommentItem comment, string commentBody);
        Task DeleteCommentAsync(DropItem drop, CommentItem comment);
    }
}
