/*
 * Internal contract for collections: token retrieval, listing, creating, deleting, and adding or
 * removing items by slug, mostly reporting success as a bool.
 */
using System.Threading.Tasks;

namespace BrariVo.Data.Services
{
    internal interface ICollectionService
    {
        Task<bool> GetToken();
        Task GetCollections();
        Task<bool> CreateCollection(string name);
        Task<bool> DeleteCollection(long id);

        Task<bool> InsertItemIntoCollection(long collectionId, string slug);

        Task<bool> RemoveItemFromCollection(long collectionId, string slug);
    }
}
