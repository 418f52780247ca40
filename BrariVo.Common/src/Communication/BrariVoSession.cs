/*
 * Holds the signed-in account and discount messages; the session counts as signed in exactly when
 * Account is non-null.
 */
using ZalbeVo;

namespace BrariVo.Common.Communication
{
    public class BrariVoSession
    {
        public bool IsSignedIn => Account != null;

        public BrariVoUser Account { get; set; }

        public BrariVoMessageContainer DiscountMessages { get; set; }
    }
}
