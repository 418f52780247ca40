using System;
using System.Collections;

namespace BrariVo.Common.Communication
{
    /// <summary>
    /// Represents a read only collection of EnumWindowsItem
    /// </summary>
    public class EnumWindowsCollection : System.Collections.ReadOnlyCollectionBase
    {
        /// <summary>
        /// Public, although the base collection is read-only, so that enumeration can append. Each
        /// handle is wrapped in an EnumWindowsItem.
        /// </summary>
        public void Add(IntPtr hWnd)
        {
            EnumWindowsItem item = new EnumWindowsItem(hWnd);
            InnerList.Add(item);
        }
        /// <summary>
        /// Gets the item at a specified index
        /// </summary>
        public EnumWindowsItem this[int index]
        {
            get { return (EnumWindowsItem)InnerList[index]; }
        }
    }
}
