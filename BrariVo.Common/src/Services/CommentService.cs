/*
 * Reads, creates and deletes comments on a drop, wrapping the API comment objects in CommentItem.
 * Reads call the wrapper's client directly and map its paging metadata into CommentsListContext.
 * Create and delete go through the wrapper's Post and Delete using the drop's CommentsUrl.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using BrariVo.Common.Communication;
using BrariVo.Common.Model;
using ZalbeVo;

namespace BrariVo.Common.Services
{
    public class CommentService : ServiceBase, ICommentService
    {
        public CommentService(IBrariVoWrapper wrapper)
            : base(wrapper)
        {
        }

        public async Task<CommentsListContext> GetCommentsAsync(DropItem drop, int? page, int? perPage)
        {
            var client = _brariVoWrapper.GetBrariVo();
            var commentsResult = new CommentsListContext();

            BrariVoGetCommentsResponse result = null;
            // Only three calls are possible. With both values, for example page 2 and perPage 20,
            // it calls GetComments(data, 2, 20). With only a page it calls GetComments(data, 2).
            // In every other case, including perPage alone, it calls GetComments(data), so a lone
            // perPage is dropped.
            if (page.HasValue && perPage.HasValue)
            {
                result = await client.GetComments(drop.Data, page.Value, perPage.Value);
            }
            else if (page.HasValue)
            {
                result = await client.GetComments(drop.Data, page.Value);
            }
            else
            {
                result = await client.GetComments(drop.Data);
            }

            // A null response yields a context left with its constructor defaults, not an
            // exception.
            if (result != null)
            {
                commentsResult.Comments = result.Comments.Select(x => new CommentItem(x)).ToList();
                var meta = result.Meta;
                commentsResult.Count = meta.Count;
                commentsResult.CurrentPage = meta.CurrentPage;
                commentsResult.LastPage = meta.LastPage;
                commentsResult.NextPage = meta.NextPage;
                commentsResult.PerPage = meta.PerPage;
                commentsResult.PreviousPage = meta.PreviousPage;
            }

            return commentsResult;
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
            // CreatedAt uses local time from DateTime.Now.
            var comment = new BrariVoComment() { Body = commentBody, CreatedAt = DateTime.Now };
            var item = new BrariVoCommentItem() { Comment = comment };

            // The response from the server is the comment that gets wrapped and returned.
            var dd =  await _brariVoWrapper.Post<BrariVoComment, BrariVoCommentItem>(drop.Data.CommentsUrl, item);

            return new CommentItem(dd);
        }

        public Task DeleteCommentAsync(DropItem drop, CommentItem item)
        {
            // The delete URL appends the comment's Id to the drop's comments URL; for example,
            // CommentsUrl ".../comments" and Id 42 give ".../comments/42".
            var url = drop.Data.CommentsUrl + "/" + item.Data.Id;
            return _brariVoWrapper.Delete(url);
        }

        public Task<CommentItem> UpdateCommentAsync(CommentItem comment, string commentBody)
        {
            // Sets the new body on the object returned by Clone and wraps it in a new CommentItem.
            // This runs on a task from Task.Factory.StartNew, and no wrapper call is made.
            return Task.Factory.StartNew(() =>
            {
                var newComment = comment.Data.Clone();
                newComment.Body = commentBody;
                return new CommentItem(newComment);
            });
            
        }

    }
}
