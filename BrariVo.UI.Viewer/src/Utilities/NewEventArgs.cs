/*
 * Event arguments carrying one value of any type, which can be set after construction.
 */
using System;

namespace BrariVo.UI.Viewer.Utilities
{
    public class NewEventArgs<TNewValue> : EventArgs
    {
        public NewEventArgs(TNewValue newValue)
        {
            this.NewValue = newValue;
        }

        public TNewValue NewValue { get; set; }
    }
}
