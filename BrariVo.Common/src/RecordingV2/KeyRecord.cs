using System;
using System.Windows.Input;

namespace BrariVo.Common.RecordingV2
{
    /// <summary>
    /// One key press, shown by name with the modifiers held, e.g. "Ctrl + Shift + S".
    /// </summary>
    public class KeyRecord : IKeyRecord
    {
        public KeyRecord(Key key, ModifierKeys modifiers)
        {
            Key = key;
            Modifiers = modifiers;
            TimeStamp = DateTime.Now;

            var display = key.ToString();
            if (modifiers.HasFlag(ModifierKeys.Shift)) display = "Shift + " + display;
            if (modifiers.HasFlag(ModifierKeys.Alt)) display = "Alt + " + display;
            if (modifiers.HasFlag(ModifierKeys.Control)) display = "Ctrl + " + display;
            Display = display;
        }

        public Key Key { get; }

        public ModifierKeys Modifiers { get; }

        public DateTime TimeStamp { get; }

        public string Display { get; }

        public override string ToString() => Display;
    }
}
