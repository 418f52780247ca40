/*
 * Event arguments carrying one new value of any type, which can still be set after construction.
 */
using System;

namespace BrariVo.Annotate.Utilities
{
    public class NewEventArgs<TNewValue> : EventArgs
    {
        public NewEventArgs(TNewValue newValue)
        {
            NewValue = newValue;
        }

        public TNewValue NewValue { get; set; }
    }
}
