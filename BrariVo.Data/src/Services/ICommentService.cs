using BrariVo.Data.Core;
using System.Threading.Tasks;
using BrariVo.Data.Services;
using BrariVo.Data.Model;
using BrariVo.Data.Exceptions;
using ZalbeVo;

namespace BrariVo.Data.Services
{
    /// <summary>
    /// Comment operations on items; the server's empty body on delete is accepted.
    /// </summary>
    public interface ICommentService
    {
        /// <summary>
        /// Attempts to write a comment to a given drop
        /// </summary>
        /// <param name="item">BrariVo item to receive the comment</param>
        /// <param name="newComment">Message payload to be posted</param>
        /// <returns>The <see cref="BrariVoComment" /> object representing the state on the server</returns>
        Task<BrariVoComment> CreateCommentAsync(BrariVoItem item, BrariVoComment newComment);
        /// <summary>
        /// Deletes a specific comment
        /// </summary>
        /// <param name="drop">Drop to be affected</param>
        /// <param name="item">The comment to be deleted</param>
        Task DeleteCommentAsync(BrariVoItem drop, BrariVoComment item);
        /// <summary>
        /// Retrieves all comments on a given item
        /// </summary>
        /// <param name="item">BrariVo item to be queried</param>
        /// <returns>The <see cref="BrariVoGetCommentsResponse" /> object</returns>
        Task<BrariVoGetCommentsResponse> GetCommentsAsync(BrariVoItem item, int? perPage = default(int?), int? pageNumber = default(int?));
    }
}
