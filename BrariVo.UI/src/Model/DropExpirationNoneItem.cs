/*
 * The 'Never' choice: selecting it stores a new CustomAutoDestroy with none of its properties set.
 */
using BrariVo.Common.Model;

namespace BrariVo.UI.Model
{
    public class DropExpirationNoneItem : DropExpirationItem
    {
        public override string Caption
        {
            get
            {
                return "Never";
            }
        }

        protected override CustomAutoDestroy Set()
        {
            return new CustomAutoDestroy();
        }
    }
}
