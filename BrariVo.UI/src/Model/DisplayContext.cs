/*
 * Pairs one monitor, as a Windows Forms Screen, with the recording toolbar view model shown on it,
 * so a caller can keep one context per display. Both values come in through the constructor and
 * can be replaced later through setters that raise PropertyChanged when the value changes.
 */
using BrariVo.UI.ViewModels;
using GalaSoft.MvvmLight;
using System.Windows.Forms;

namespace BrariVo.UI.Model
{
    public class DisplayContext : ViewModelBase
    {
        #region Display

        private const string Display_Property = "Display";
        private Screen _Display;

        #endregion

        #region Toolbar

        private const string Toolbar_Property = "Toolbar";
        private RecordingToolbarViewModel _Toolbar;

        #endregion

        /// <summary>
        /// Assigns the fields directly, so construction raises no change notifications.
        /// </summary>
        public DisplayContext(Screen display, RecordingToolbarViewModel toolbar)
        {
            _Display = display;
            _Toolbar = toolbar;
        }

        public Screen Display
        {
            get
            {
                return _Display;
            }
            set
            {
                this.Set(Display_Property, ref _Display, value);
            }
        }

        public RecordingToolbarViewModel Toolbar
        {
            get
            {
                return _Toolbar;
            }
            set
            {
                this.Set(Toolbar_Property, ref _Toolbar, value);
            }
        }
    }
}
