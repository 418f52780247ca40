using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Input;
using System.Windows.Interop;
using BrariVo.Common.Configuration;
using BrariVo.Common.Model;
using BrariVo.Common.UserInterface;
using BrariVo.Common.UserInterface.Tracking;
using CommonServiceLocator;

namespace BrariVo.Common.Environment
{
    /// <summary>
    /// System-wide hotkeys of the calling (UI) thread. Register binds the shortcuts stored in the
    /// settings to the window manager's commands; RegisterPrintScreen binds Print Screen, with
    /// any modifiers, to PrintScreenHotKeyPressed so the settings window can record it.
    /// </summary>
    public class HotkeyService : IHotkeyService
    {
        private const int WM_HOTKEY = 0x0312;
        private const uint MOD_NOREPEAT = 0x4000;

        private static readonly ModifierKeys[] PrintScreenModifiers =
        {
            ModifierKeys.None, ModifierKeys.Control, ModifierKeys.Alt, ModifierKeys.Shift,
            ModifierKeys.Control | ModifierKeys.Alt, ModifierKeys.Control | ModifierKeys.Shift,
            ModifierKeys.Alt | ModifierKeys.Shift, ModifierKeys.Control | ModifierKeys.Alt | ModifierKeys.Shift
        };

        private ISettingsProvider _settings;
        private ILogger _logger;
        private readonly Dictionary<int, Action> _hotkeys = new Dictionary<int, Action>();
        private readonly List<int> _printScreenIds = new List<int>();
        private int _nextId;
        private bool _filterAttached;

        public HotkeyService(ISettingsProvider settings, ILogger logger)
        {
            _settings = settings;
            _logger = logger;
        }

        private IWindowManager WindowManager
        {
            get { return ServiceLocator.Current.GetInstance<IWindowManager>(); }
        }

        public void Register()
        {
            Unregister();

            Add(_settings.ScreenshotHotKey, () => WindowManager.ExecuteScreenshot(CampaignMedium.Hotkey));
            Add(_settings.ScreenshotAndAnnotateHotKey, () => WindowManager.ExecuteScreenshotAndAnnotate(CampaignMedium.Hotkey));
            Add(_settings.ScreenshotAndShareHotKey, () => WindowManager.ExecuteScreenshotAndShare(CampaignMedium.Hotkey));
            Add(_settings.DelayedScreenshotHotKey, () => WindowManager.ExecuteDelayedScreenshot(CampaignMedium.Hotkey));
            Add(_settings.WindowScreenshotHotKey, () => WindowManager.ExecuteWindowScreenshot(CampaignMedium.Hotkey));
            Add(_settings.ScreenRecordingHotKey, () => WindowManager.ExecuteScreenRecording(CampaignMedium.Hotkey));
            Add(_settings.StartRecordingHotKey, () => WindowManager.ExecuteStartScreenRecording());
            Add(_settings.FinishRecordingHotKey, () => WindowManager.ExecuteFinishScreenRecording());
            Add(_settings.WebCamHotKey, () => WindowManager.ExecuteWebcamRecording(CampaignMedium.Hotkey));
            Add(_settings.UploadClipboardContentHotKey, () => WindowManager.ExecuteUploadClipboardContents(CampaignMedium.Hotkey));
            Add(_settings.ToggleWindowHotKey, () => WindowManager.ToggleFlyout());
        }

        public void Unregister()
        {
            foreach (var id in new List<int>(_hotkeys.Keys))
            {
                if (!_printScreenIds.Contains(id))
                    Remove(id);
            }
        }

        public void RegisterPrintScreen()
        {
            UnregisterPrintScreen();

            foreach (var mods in PrintScreenModifiers)
            {
                var hotkey = new Hotkey(true, Key.Snapshot, mods);
                var id = Add(hotkey, () => WindowManager.PrintScreenHotKeyPressed(hotkey));
                if (id != 0)
                    _printScreenIds.Add(id);
            }
        }

        public void UnregisterPrintScreen()
        {
            foreach (var id in _printScreenIds)
                Remove(id);
            _printScreenIds.Clear();
        }

        /// <summary>
        /// Returns the hotkey id, or 0 when the hotkey is off or another program holds it.
        /// </summary>
        private int Add(Hotkey hotkey, Action action)
        {
            if (hotkey == null || !hotkey.Enabled || hotkey.Key == Key.None)
                return 0;

            if (!_filterAttached)
            {
                ComponentDispatcher.ThreadFilterMessage += OnThreadFilterMessage;
                _filterAttached = true;
            }

            var id = ++_nextId;
            if (!RegisterHotKey(IntPtr.Zero, id, (uint)hotkey.Mods | MOD_NOREPEAT, (uint)KeyInterop.VirtualKeyFromKey(hotkey.Key)))
            {
                _logger.Info("Hotkey " + hotkey + " is in use by another program");
                return 0;
            }

            _hotkeys[id] = action;
            return id;
        }

        private void Remove(int id)
        {
            UnregisterHotKey(IntPtr.Zero, id);
            _hotkeys.Remove(id);
        }

        private void OnThreadFilterMessage(ref MSG msg, ref bool handled)
        {
            Action action;
            if (msg.message == WM_HOTKEY && _hotkeys.TryGetValue((int)msg.wParam, out action))
            {
                handled = true;
                action();
            }
        }

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool RegisterHotKey(IntPtr hWnd, int id, uint fsModifiers, uint vk);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool UnregisterHotKey(IntPtr hWnd, int id);
    }
}
