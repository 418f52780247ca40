/*
 * An expiration after a number of views; changing Views also refreshes Caption, and selecting it
 * stores a new CustomAutoDestroy with only Views set.
 */
using BrariVo.Common.Model;

namespace BrariVo.UI.Model
{
    public class DropExpirationViewsItem : DropExpirationItem
    {
        #region Views

        private const string Views_Property = "Views";

        private int? _Views;

        #endregion

        public DropExpirationViewsItem()
        {
        }

        public DropExpirationViewsItem(int? views)
        {
            this.Views = views;
        }

        public override string Caption
        {
            get
            {
                return BuildCaption();
            }
        }

        public int? Views
        {
            get
            {
                return _Views;
            }
            set
            {
                if (Set(Views_Property, ref _Views, value))
                {
                    RaisePropertyChanged(Caption_Property);
                }
            }
        }

        /// <summary>
        /// Builds a new object on each call, so the stored Data is not tied to this item.
        /// </summary>
        protected override CustomAutoDestroy Set()
        {
            return new CustomAutoDestroy() { Views = this.Views };
        }

        /// <summary>
        /// For example 1 gives 'after 1 view' and 5 gives 'after 5 views'; a null count gives an
        /// empty caption.
        /// </summary>
        private string BuildCaption()
        {
            if (this.Views.HasValue)
            {
                return string.Format("after {0:0} view{1}", Views.Value, Views.Value == 1 ? string.Empty : "s");
            }
            else
            {
                return string.Empty;
            }
        }
    }
}
