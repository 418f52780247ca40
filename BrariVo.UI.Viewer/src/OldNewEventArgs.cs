/*
 * Event arguments carrying both the previous and the new value of a change, with the new value
 * also passed to the NewEventArgs base.
 */
using BrariVo.UI.Viewer.Utilities;

namespace BrariVo.UI.Viewer
{
    public class OldNewEventArgs<TOldValue, TNewValue> : NewEventArgs<TNewValue>
    {
        public OldNewEventArgs(TOldValue oldValue, TNewValue newValue) : this(newValue)
        {
            OldValue = oldValue;
        }

        public OldNewEventArgs(TNewValue newValue) : base(newValue)
        {
            NewValue = newValue;
        }

        public TOldValue OldValue { get; set; }
    }
}
