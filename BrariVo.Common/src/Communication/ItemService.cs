/*
 * Fetches pages of items through the wrapper's underlying client.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using ZalbeVo;

namespace BrariVo.Common.Communication
{
    public class ItemService : WrapperServiceBase
    {
        public ItemService(IBrariVoWrapper wrapper) : base(wrapper)
        {
        }

        public Task<List<BrariVoItem>> GetItemsAsync(int? perPage = null, int? page = null)
        {
            // perPage is required: a null perPage throws ArgumentNullException whatever page
            // holds. A null page calls the single-argument overload, for example GetItems(20).
            if (perPage != null)
            {
                if (page != null)
                {
                    return _wrapper.GetBrariVo().GetItems((int)perPage, (int)page);
                }

                return _wrapper.GetBrariVo().GetItems((int)perPage);
            }
            throw new System.ArgumentNullException("perPage");
        }

        /// <summary>
        /// Only limit is passed on to GetImageItems.
        /// </summary>
        public Task<List<BrariVoItem>> GetImageItemsAsync(int limit, string filter)
        {
            return _wrapper.GetBrariVo().GetImageItems(limit);
        }
    }
}
