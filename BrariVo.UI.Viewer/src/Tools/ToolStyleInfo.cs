using GalaSoft.MvvmLight;
using System;

namespace BrariVo.UI.Viewer.Tools
{
    /// <summary>
    /// Style info of a tool
    /// </summary>
    public class ToolStyleInfo : ObservableObject
    {
        private const string Checked_Property = "Checked";
        private Uri _Checked;
        private const string CheckedMouseOver_Property = "CheckedMouseOver";
        private Uri _CheckedMouseOver;
        private const string Unchecked_Property = "Unchecked";
        private Uri _Unchecked;
        private const string UncheckedMouseOver_Property = "UncheckedMouseOver";
        private Uri _UncheckedMouseOver;

        public ToolStyleInfo(string resourceName)
        {
            Checked = GetResourceItem($"ico_{resourceName}_selected_17x17@2x.png"); 
            // Both hover states reuse the selected icon; only the unchecked state has its own
            // image.
            CheckedMouseOver = GetResourceItem($"ico_{resourceName}_selected_17x17@2x.png");
            Unchecked = GetResourceItem($"ico_{resourceName}_17x17@2x.png");
            UncheckedMouseOver = GetResourceItem($"ico_{resourceName}_selected_17x17@2x.png");
        }

        private Uri GetResourceItem(string fileName)
        {
            // Points into the BrariVo.UI.Viewer assembly's Resources folder; a missing file fails
            // only when the image loads.
            return new Uri(string.Format("pack://application:,,,/{0};component/Resources/{1}", "BrariVo.UI.Viewer", fileName));
        }
        /// <summary>
        /// Icon that is checked
        /// </summary>
        public Uri Checked
        {
            get
            {
                return _Checked;
            }

            set
            {
                Set(Checked_Property, ref _Checked, value);
            }
        }

        /// <summary>
        /// Icon that is check and mouse over
        /// </summary>
        public Uri CheckedMouseOver
        {
            get
            {
                return _CheckedMouseOver;
            }

            set
            {
                Set(CheckedMouseOver_Property, ref _CheckedMouseOver, value);
            }
        }

        /// <summary>
        /// Icon that is unchecked
        /// </summary>
        public Uri Unchecked
        {
            get
            {
                return _Unchecked;
            }

            set
            {
                Set(Unchecked_Property, ref _Unchecked, value);
            }
        }

        /// <summary>
        /// Icon that is unchecked and mouse over
        /// </summary>
        public Uri UncheckedMouseOver
        {
            get
            {
                return _UncheckedMouseOver;
            }

            set
            {
                Set(UncheckedMouseOver_Property, ref _UncheckedMouseOver, value);
            }
        }
    }
}
