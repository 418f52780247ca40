/*
 * Comment operations on a drop. The overloads narrow paging: page and perPage together, a page
 * alone, or defaults.
 */
using System.Threading.Tasks;
using BrariVo.Common.Model;

namespace BrariVo.Common.Services
{
    public interface ICommentService
    {
        Task<CommentsListContext> GetCommentsAsync(DropItem drop, int? page, int? perPage);

        Task<CommentsListContext> GetCommentsAsync(DropItem drop, int pageNumber);

        Task<CommentsListContext> GetCommentsAsync(DropItem drop);

        Task<CommentItem> CreateCommentAsync(DropItem drop, string commentBody);

        Task<CommentItem> UpdateCommentAsync(CommentItem comment, string commentBody);

        Task DeleteCommentAsync(DropItem drop, CommentItem comment);
    }
}
