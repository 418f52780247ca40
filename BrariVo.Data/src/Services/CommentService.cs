/*
 * Lists, creates and deletes comments on an item. Every request is addressed through the item's
 * CommentsUrl rather than a fixed route.
 */
using System.Threading.Tasks;
using BrariVo.Data.Core;
using ZalbeVo;
using RestSharp;

namespace BrariVo.Data.Services
{
    public class CommentService : AuthorizedServiceBase, ICommentService
    {
        public CommentService(IBrariVoContextLocator contextLocator)
            : base(contextLocator)
        {
        }

        public Task<BrariVoGetCommentsResponse> GetCommentsAsync(BrariVoItem item, int? perPage = null, int? pageNumber = null)
        {
            // Paging values go into the query string only when given; with both left null, the
            // request carries no paging parameters.
            var request = CreateRequest(item.CommentsUrl, Method.GET);
            if (perPage != null)
            {
                request.AddParameter("per_page", perPage.Value.ToString(), ParameterType.QueryString);
            }

            if (pageNumber != null)
            {
                request.AddParameter("page", pageNumber.Value.ToString(), ParameterType.QueryString);
            }

            return ExecuteAsync<BrariVoGetCommentsResponse>(request);
        }

        public Task<BrariVoComment> CreateCommentAsync(BrariVoItem item, BrariVoComment newComment)
        {
            // The comment is wrapped under a comment key, giving a body of the form {comment:
            // {...}}.
            var data = new { comment = newComment };
            return ExecuteAsync<BrariVoComment>(item.CommentsUrl, Method.POST, data);
        }

        public Task DeleteCommentAsync(BrariVoItem drop, BrariVoComment item)
        {
            // A single comment's URL is the list URL plus its Id, e.g. ".../comments" with Id 7
            // gives ".../comments/7".
            var url = drop.CommentsUrl + "/" + item.Id;
            return ExecuteAsync<object>(url, Method.DELETE);
        }
    }
}
