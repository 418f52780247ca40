/*
 * Adapts the data-layer CommentService to UI models. It unwraps DropItem.Data and CommentItem.Data
 * for the service calls and wraps the results back into CommentItem and CommentsListContext. The
 * shorter GetCommentsAsync overloads delegate to the page and perPage version and pass null for
 * whatever they omit.
 */
using BrariVo.Common.Model;
using BrariVo.Data.Services;
using ZalbeVo;
using System.Linq;
using System.Threading.Tasks;

namespace BrariVo.Common.Services
{
    public class CommentServiceWrapper : ICommentServiceWrapper
    {
        private CommentService _commentService;

        public CommentServiceWrapper(CommentService commentService)
        {
            _commentService = commentService;
        }

        /// <summary>
        /// The service takes perPage before page. When the service returns null, the caller gets an
        /// empty CommentsListContext with default paging values instead of an exception.
        /// </summary>
        public async Task<CommentsListContext> GetCommentsAsync(DropItem drop, int? page, int? perPage)
        {
            CommentsListContext result = new CommentsListContext();
            var comments = await _commentService.GetCommentsAsync(drop.Data, perPage, page);
            if (comments != null)
            {
                result.Comments = comments.Comments.Select(x => new CommentItem(x)).ToList();
                var meta = comments.Meta;
                result.Count = meta.Count;
                result.CurrentPage = meta.CurrentPage;
                result.LastPage = meta.LastPage;
                result.NextPage = meta.NextPage;
                result.PerPage = meta.PerPage;
                result.PreviousPage = meta.PreviousPage;
                return result;
            }
            return result;
        }

        public Task<CommentsListContext> GetCommentsAsync(DropItem drop, int pageNumber)
        {
            return GetCommentsAsync(drop, pageNumber, null);
        }

        public Task<CommentsListContext> GetCommentsAsync(DropItem drop)
        {
            return GetCommentsAsync(drop, null, null);
        }

        public async Task<CommentItem> CreateCommentAsync(DropItem drop, string commentBody)
        {
            var comment = new BrariVoComment();
            comment.Body = commentBody;
            comment.CreatedAt = System.DateTime.Now;
            // CreatedAt uses local time from DateTime.Now; the returned item wraps the service's
            // response rather than the comment built here.
            return new CommentItem(await _commentService.CreateCommentAsync(drop.Data, comment));
        }

        public Task DeleteCommentAsync(DropItem drop, CommentItem item)
        {
            return _commentService.DeleteCommentAsync(drop.Data, item.Data);
        }

        /// <summary>
        /// Builds the edited copy from Clone of the current data and makes no service call. Wait
        /// blocks the caller until that work finishes, so the returned task is already complete; a
        /// failure comes out of Wait as an AggregateException, which is traced and rethrown.
        /// </summary>
        public Task<CommentItem> UpdateCommentAsync(CommentItem comment, string commentBody)
        {
            var task = Task.Factory.StartNew(() =>
            {
                var editComment = comment.Data.Clone();
                editComment.Body = commentBody;
                return new CommentItem(editComment);
            });
            try
            {
                task.Wait();
            }
            catch (System.Exception e)
            {
                System.Diagnostics.Trace.WriteLine(e);
                throw;
            }

            return task;
        }
    }
}
