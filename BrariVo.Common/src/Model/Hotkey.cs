/*
 * Describes a keyboard shortcut as a key plus modifier flags and an enabled flag, observable for
 * binding and serialized with Json.NET. Shift, Control and Alt are read from Mods, are skipped by
 * the serializer, and are announced again whenever Mods changes. ToDescription builds the display
 * parts, which Shortcut and ToString join with plus signs.
 */
using GalaSoft.MvvmLight;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace BrariVo.Common.Model
{
    public class Hotkey : ObservableObject, ICloneable
    {
        //
        // KeyCode Property
        //
        private const string KeyCode_Property = "Key";
		private Key _KeyCode = Key.None;
		public Key Key
		{
			get
			{
				return _KeyCode;
			}
			set
			{
				if(base.Set(KeyCode_Property, ref _KeyCode, value))
				{
					
				}
			}
		}

        //
        // Modifiers Property
        //
        private const string Modifiers_Property = "Mods";
		private ModifierKeys _Modifiers = ModifierKeys.None;
		public ModifierKeys Mods
		{
			get
			{
				return _Modifiers;
			}
			set
			{
				if(base.Set(Modifiers_Property, ref _Modifiers, value))
				{
                    // The three flag properties have no backing fields, so they are raised here to
                    // refresh any bindings that read them.
                    RaisePropertyChanged(Shift_Property);
                    RaisePropertyChanged(Control_Property);
                    RaisePropertyChanged(Alt_Property);
				}
			}
		}

        //
        // IsEnabled Property
        //
        private const string IsEnabled_Property = "Enabled";
		private bool _IsEnabled;
		public bool Enabled
		{
			get
			{
				return _IsEnabled;
			}
			set
			{
				if(base.Set(IsEnabled_Property, ref _IsEnabled, value))
				{
					
				}
			}
		}

		//
		// Shift Property
        // 

		private const string Shift_Property = "Shift";
		[JsonIgnore]
		public bool Shift
		{
			get
			{
				return Mods.HasFlag(ModifierKeys.Shift);
			}
		}

		//
		// Control Property
		//

		private const string Control_Property = "Control";
		[JsonIgnore]
		public bool Control
		{
			get
			{
				return Mods.HasFlag(ModifierKeys.Control);
			}
		}

		//
		// Alt Property
		//

		private const string Alt_Property = "Alt";
		[JsonIgnore]
		public bool Alt
		{
			get
			{
				return Mods.HasFlag(ModifierKeys.Alt);
			}
		}

        public Hotkey()
        { 
        }

        /// <summary>
        /// Writes the fields directly, so no change notices are raised while the hotkey is being
        /// built.
        /// </summary>
        public Hotkey(Boolean isEnabled, Key keyCode, ModifierKeys modifiers)
        {
            _IsEnabled = isEnabled;
            _KeyCode = keyCode;
            _Modifiers = modifiers;
        }

        public override string ToString()
        {
            return Shortcut;
        }

        //
        // Returns the keyboard shortcut as a string
        //
        [JsonIgnore]
        public string Shortcut
        {
            get
            {
                return String.Join("+", ToDescription());
            }
        }

        public List<string> ToDescription()
        {
            // Parts come in a fixed order: Ctrl, Alt, Shift, then the key. For example, Mods
            // Control|Shift with Key.S gives Ctrl, Shift, S, shown as "Ctrl+Shift+S"; with
            // Key.None only the modifiers are listed.
            List<string> KeyCombo = new List<string>();
            
            if (Control) KeyCombo.Add("Ctrl");
            if (Alt) KeyCombo.Add(Alt_Property);
            if (Shift) KeyCombo.Add(Shift_Property);
            if (this.Key != Key.None)
            {
                var formattedKeyCode = Key.ToString();

                // Digit keys are named D0 to D9, so the leading D is dropped: Key.D7 becomes "7".
                if(this.Key >= Key.D0 && this.Key <= Key.D9)
                {
                    formattedKeyCode = Key.ToString().Substring(1);
                }
                else if (this.Key == Key.Snapshot)
                {
                    formattedKeyCode = "PrintScreen";
                }

                KeyCombo.Add(formattedKeyCode);
            }

            return KeyCombo;
        }

        public object Clone()
        {
            // Key and modifiers are enum values, so the copy shares nothing with the original.
            return new Hotkey(Enabled, Key, Mods);
        }

        public Hotkey Copy()
        {
            return (Hotkey)Clone();
        }
    }
}
