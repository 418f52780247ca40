using BrariVo.Common.App;
using BrariVo.Common.Configuration;
using BrariVo.Common.Environment;
using BrariVo.Common.UserInterface;
using BrariVo.UI.Localization;
using CommonServiceLocator;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace BrariVo.UI.Controls.Systray
{
    /// <summary>
    /// The tray icon. A left click opens the flyout and a right click the tray menu, both through
    /// the window manager; the point of the last click anchors the flyout next to the icon.
    /// </summary>
    public class SystrayIconHandler : ISystrayIcon
    {
        // NotifyIcon.Text takes at most 63 characters.
        private const int MAX_TOOLTIP_LENGTH = 63;
        // Milliseconds a balloon stays when the message gives no Timeout.
        private const int BALLOON_TIMEOUT = 5000;

        private readonly NotifyIcon _notifyIcon;
        private readonly ISettingsProvider _settings;
        private readonly ScreenHelper _screenHelper = new ScreenHelper();
        private readonly IDisposable _messageHandler;

        /// <summary>
        /// Physical pixels; null until the icon is clicked.
        /// </summary>
        private System.Drawing.Point? _lastClick;

        public SystrayIconHandler(IIconStorage iconStorage, ISettingsProvider settings)
        {
            _settings = settings;

            _notifyIcon = new NotifyIcon();
            _notifyIcon.Icon = iconStorage.DefaultAppIcon();
            _notifyIcon.MouseClick += NotifyIcon_MouseClick;
            UpdateToggleWindowHotKeyTooltip();
            _notifyIcon.Visible = true;
            _messageHandler = UserMessage.RegisterHandler(ShowMessage);
        }

        /// <summary>
        /// Every message NotificationService sends shows as a balloon tip on the icon. A balloon
        /// needs text, so a message without any is not shown.
        /// </summary>
        private void ShowMessage(UserMessage message)
        {
            if (string.IsNullOrEmpty(message.Message))
                return;

            _notifyIcon.ShowBalloonTip(message.Timeout ?? BALLOON_TIMEOUT, message.Title, message.Message, message.Icon);
        }

        /// <summary>
        /// Top-left corner, in physical pixels, for a window of the given size next to the icon,
        /// kept inside the working area of the icon's screen (so clear of the taskbar).
        /// </summary>
        public System.Windows.Point GetWindowPosition(double width, double height)
        {
            var anchor = _lastClick ?? new System.Drawing.Point(Screen.PrimaryScreen.Bounds.Right, Screen.PrimaryScreen.Bounds.Bottom);
            var area = Screen.FromPoint(anchor).WorkingArea;

            var x = Math.Max(area.Left, Math.Min(anchor.X - width / 2, area.Right - width));
            var y = Math.Max(area.Top, Math.Min(anchor.Y - height / 2, area.Bottom - height));

            return new System.Windows.Point(x, y);
        }

        public System.Windows.Point GetDpi()
        {
            var screen = _lastClick.HasValue ? Screen.FromPoint(_lastClick.Value) : Screen.PrimaryScreen;

            uint dpiX, dpiY;
            _screenHelper.GetDpi(screen, ScreenHelper.DpiType.Effective, out dpiX, out dpiY);

            return new System.Windows.Point(dpiX, dpiY);
        }

        /// <summary>
        /// IconStorage gives null for a missing icon file; the current icon then stays.
        /// </summary>
        public void ChangeIcon(Icon newIcon)
        {
            if (newIcon != null)
                _notifyIcon.Icon = newIcon;
        }

        public void ForceDispose()
        {
            _messageHandler.Dispose();
            _notifyIcon.Visible = false;
            _notifyIcon.Dispose();
        }

        public void UpdateToggleWindowHotKeyTooltip()
        {
            var text = "BrariVo";
            var hotkey = _settings.ToggleWindowHotKey;

            if (hotkey != null && hotkey.Enabled)
                text += "\n" + hotkey.Shortcut + " - " + Captions.Tooltip_Systray_ToggleWindow;

            _notifyIcon.Text = text.Length > MAX_TOOLTIP_LENGTH ? text.Substring(0, MAX_TOOLTIP_LENGTH) : text;
        }

        private void NotifyIcon_MouseClick(object sender, MouseEventArgs e)
        {
            _lastClick = Control.MousePosition;

            var windowManager = ServiceLocator.Current.GetInstance<IWindowManager>();

            if (e.Button == MouseButtons.Left)
                windowManager.ShowFlyout();
            else if (e.Button == MouseButtons.Right)
                windowManager.ShowContextMenu();
        }
    }
}
