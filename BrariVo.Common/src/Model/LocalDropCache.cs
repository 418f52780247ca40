/*
 * A plain cache record that links an item id to a file name. Both members are virtual so a
 * subclass can redirect them.
 */
namespace BrariVo.Common.Model
{
    public class LocalDropCache
    {
        public LocalDropCache() { }

        public LocalDropCache(long itemid)
        {
            this.ItemId = itemid;
        }

        public virtual long ItemId { get; set; }
        public virtual string FileName { get; set; }
    }
}
