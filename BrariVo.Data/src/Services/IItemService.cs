using System.Collections.Generic;
using System.Threading.Tasks;
using BrariVo.Data.Core;
using BrariVo.Data.Model;
using BrariVo.Data.Services;
using ZalbeVo;

namespace BrariVo.Data.Services
{
    /// <summary>
    /// Item queries and changes; uri arguments may be absolute links or relative paths.
    /// </summary>
    public interface IItemService
    {
        /// <summary>
        /// Queries BrariVo Platform for the addresses associated with this account
        /// </summary>
        /// <returns>List of items</returns>
        Task<List<BrariVoItem>> GetItemsAsync(int? perPage = default(int?), int? page = default(int?));

        /// <summary>
        /// Gets a specific item from BrariVo. This will not set the <see cref="BrariVoItem.AccessedTimestamp" />
        /// </summary>
        /// <param name="uri">Item's href</param>
        /// <returns>Item</returns>
        Task<BrariVoItem> GetItemAsync(string uri);

        /// <summary>
        /// Gets the metadata object for an item that could be uploaded. The object comes with settings for key and other form parameters for uploads.
        /// </summary>
        /// <returns>Set-up item</returns>
        Task<BrariVoNewItem> GetNewItem();

        /// <summary>
        /// Renames a given item
        /// </summary>
        /// <param name="item">Item to be renamed</param>
        /// <param name="newName">Name to be given</param>
        /// <returns>Updated item</returns>
        Task<BrariVoItem> RenameAsync(BrariVoItem item, string newName);

        /// <summary>
        /// Changes an item to a favorite item
        /// </summary>
        /// <param name="item">Item to be sent</param>
        Task SetFavorite(BrariVoItem item);

        /// <summary>
        /// Sets the privacy of an item
        /// </summary>
        /// <param name="item">Item to be sent</param>
        /// <param name="isPrivate">Privacy</param>
        /// <returns>Updated item</returns>
        Task<BrariVoItem> SetPrivacyAsync(BrariVoItem item, bool isPrivate);
        /// <summary>
        /// Deletes a brarivo the item
        /// </summary>
        /// <param name="item">Item to be sent</param>
        /// <returns>Deleted item</returns>
        Task<BrariVoItem> DeleteAsync(BrariVoItem item);

        /// <summary>
        /// Gets an item from BrariVo v3. This will not set the <see cref="BrariVoItem.AccessedTimestamp" />
        /// </summary>
        /// <param name="id">Id of the item to be retrieved</param>
        /// <param name="host">Host to be queried</param>
        /// <returns>BrariVoItemApiV3Collection</returns>
        Task<BrariVoItemApiV3Collection> GetV3ItemAsync(long id, string host);
    }
}
