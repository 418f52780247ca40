using ZalbeVo;

namespace BrariVo.Common.Model
{
    /// <summary>
    /// Cache entry backed by a BrariVoItem. ItemId and FileName read and write Item, so Item must
    /// be set before either is used.
    /// </summary>
    public class DropCache : LocalDropCache
    {
        public DropCache(BrariVoItem item)
        {
            this.Item = item;
        }

        public DropCache(long itemid) : base(itemid)
        { }

        public override long ItemId
        {
            get { return Item.Id; }
            set { Item.Id = value; }
        }

        public override string FileName
        {
            get { return Item.Name; }
            set { Item.Name = value; }
        }

        public BrariVoItem Item { get; set; }
    }
}
