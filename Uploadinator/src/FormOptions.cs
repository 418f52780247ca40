/*
 * Presents the application's options as a dialog bound to Settings.Default. InitOptions loads each
 * control from its setting and then attaches a handler that writes every later change straight
 * back to the in-memory setting. Nothing else happens until the form closes: FormClosing calls
 * Save, which reconciles the login-startup entry, refreshes the proxy and hotkeys, and then
 * persists the settings. Sign-out saves first and sets _noResave, so the Save triggered by its own
 * Close does nothing.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Uploadinator.Properties;

namespace Uploadinator
{
    public class FormOptions : Form
    {
        /// <summary>
        /// Set only by buttonSignOut_Click. Once true, Save returns immediately, so the settings
        /// are never written again after sign-out.
        /// </summary>
        private bool _noResave;
        private IContainer components;
        private CheckBox checkBoxAutoScreenshots;
        /// <summary>
        /// Each HotkeyInputBox is paired with a checkbox. The box is enabled only while that
        /// checkbox's setting is true.
        /// </summary>
        private Controls.HotkeyInputBox keyInputBoxRegion;
        private Controls.HotkeyInputBox keyInputBoxClipboard;
        private CheckBox checkBoxRegion;
        private CheckBox checkBoxClipboardHotkey;
        private Controls.AeroGroupBox groupBoxGeneral;
        private CheckBox checkBoxStartup;
        private CheckBox checkBoxAutoClipboardDirect;
        private CheckBox checkBoxAutoClipboard;
        private Controls.AeroGroupBox groupBoxItems;
        private CheckBox checkBoxNotifications;
        private Controls.AeroGroupBox groupBoxAdvanced;
        private CheckBox checkBoxCustomConnection;
        private wyDay.Controls.LinkLabel2 linkLabelCustomConnection;
        private Controls.AeroGroupBox groupBoxAccount;
        private Button buttonSignOut;
        private Label labelSignedInAs;
        private Controls.HotkeyInputBox keyInputBoxToggleWindow;
        private CheckBox checkBoxToggleWindow;
        private Controls.HotkeyInputBox keyInputBoxPlugin;
        private CheckBox checkBoxPlugins;
        private Controls.HotkeyInputBox keyInputBoxScreenRecorder;
        private CheckBox checkBoxScreenRecorder;
        private Controls.HotkeyInputBox keyInputBoxWindow;
        private CheckBox checkBoxWindow;

        public FormOptions()
        {
            Icon = Resources.Icon;
            Font = SystemFonts.MessageBoxFont;
            AutoScaleMode = AutoScaleMode.Dpi;
            InitializeComponent();
            // This runs after InitializeComponent because that method sets the label to its fixed
            // prefix. Appending before it would lose the username.
            labelSignedInAs.Text += Settings.Default.Username;

            // Clears the setting when the startup entry does not belong to this program, so the
            // checkbox shows the real state. It must run before InitOptions, which copies
            // Settings.Default.Startup into checkBoxStartup.
            if (!StartupHandler.IsThis("Uploadinator"))
                Settings.Default.Startup = false;

            // The controls are only created by InitializeComponent, so this call has to come after
            // it.
            InitOptions();
            // Every way of closing passes through this handler, so each one saves: Escape, the
            // title bar, or sign-out.
            FormClosing += FormOptions_FormClosing;
        }

        /// <summary>
        /// Saves while still signed in, then suppresses the save that closing would trigger.
        /// Program._brariVo.SignOut therefore runs after the settings are written.
        /// </summary>
        private void buttonSignOut_Click(object sender, EventArgs e)
        {
            Save();
            _noResave = true;
            Program._brariVo.SignOut();
            Close();
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Escape closes the form, and closing saves through FormClosing. Returning true marks
            // the key as handled; every other key goes to the base handling.
            if (keyData != Keys.Escape) return base.ProcessCmdKey(ref msg, keyData);

            Close();
            return true;
        }

        private void FormOptions_FormClosing(object sender, FormClosingEventArgs e)
        {
            Save();
        }

        private void Save()
        {
            if (_noResave)
                return;

            // The checkbox handler only changes the in-memory flag, so the startup entry is
            // created or removed here. If the flag is false and no entry exists, nothing is
            // touched.
            if (Settings.Default.Startup)
            {
                try
                {
                    StartupHandler.SetThis("Uploadinator");
                }
                catch (UnauthorizedAccessException)
                {
                    MessageBox.Show(
                        "Couldn't set to start on login. Please check whether your Windows account has privileges to modify the registry.",
                        "BrariVo", MessageBoxButtons.OK, MessageBoxIcon.Hand);

                    // Reverts the flag so that the value saved below matches the missing startup
                    // entry. Exceptions other than UnauthorizedAccessException are not caught and
                    // propagate out of Save.
                    Settings.Default.Startup = false;
                }
            }
            else if (StartupHandler.IsThis("Uploadinator"))
                StartupHandler.Delete("Uploadinator");

            // Runs on every save, whether or not checkBoxCustomConnection or FormProxy changed
            // anything.
            Program.RefreshProxy("http://my.uploads.example");
            // Called on every save, after the handlers have updated the in-memory hotkey settings
            // and before they are written out.
            HotkeysHandler.Refresh();
            // Until this line, changes made in the form exist only in memory. This writes them to
            // the user settings store.
            Settings.Default.Save();
        }

        /// <summary>
        /// Each control has its value assigned before its handler is subscribed, so loading the
        /// form fires no handler. Hotkeys are stored as JSON strings: SetHotkey reads one in, and
        /// GetJsonHotkey produces one on each HotkeyChanged. For example, if ClipboardHotkeyEnabled
        /// is false, keyInputBoxClipboard starts disabled. Ticking checkBoxClipboardHotkey sets the
        /// flag to true and enables the box in the same handler.
        /// </summary>
        private void InitOptions()
        {
            checkBoxStartup.Checked = Settings.Default.Startup;
            checkBoxStartup.CheckedChanged += (sender, e) =>
            {
                Settings.Default.Startup = ((CheckBox) sender).Checked;
            };

            checkBoxAutoScreenshots.Checked = Settings.Default.AutoScreenshots;
            checkBoxAutoScreenshots.CheckedChanged += (sender, e) =>
            {
                Settings.Default.AutoScreenshots = ((CheckBox) sender).Checked;
            };

            checkBoxClipboardHotkey.Checked = Settings.Default.ClipboardHotkeyEnabled;
            checkBoxClipboardHotkey.CheckedChanged += (sender, e) =>
            {
                Settings.Default.ClipboardHotkeyEnabled = ((CheckBox) sender).Checked;
                keyInputBoxClipboard.Enabled = Settings.Default.ClipboardHotkeyEnabled;
            };
            // The handler above only runs on later changes, so the initial enabled state is set
            // here. The same pattern repeats for each hotkey pair below.
            keyInputBoxClipboard.Enabled = Settings.Default.ClipboardHotkeyEnabled;
            keyInputBoxClipboard.SetHotkey(Settings.Default.ClipboardHotkeyKeys);
            keyInputBoxClipboard.HotkeyChanged += (sender, e) =>
            {
                Settings.Default.ClipboardHotkeyKeys = ((Controls.HotkeyInputBox) sender).GetJsonHotkey();
            };

            checkBoxWindow.Checked = Settings.Default.WindowRegionHotkeyEnabled;
            checkBoxWindow.CheckedChanged += (sender, e) =>
            {
                Settings.Default.WindowRegionHotkeyEnabled = ((CheckBox)sender).Checked;
                keyInputBoxWindow.Enabled = Settings.Default.WindowRegionHotkeyEnabled;
            };
            keyInputBoxWindow.Enabled = Settings.Default.WindowRegionHotkeyEnabled;
            keyInputBoxWindow.SetHotkey(Settings.Default.WindowRegionHotkeyKeys);
            keyInputBoxWindow.HotkeyChanged += (sender, e) =>
            {
                Settings.Default.WindowRegionHotkeyKeys = ((Controls.HotkeyInputBox)sender).GetJsonHotkey();
            };

            checkBoxRegion.Checked = Settings.Default.AutoRegion;
            checkBoxRegion.CheckedChanged += (sender, e) =>
            {
                Settings.Default.AutoRegion = ((CheckBox) sender).Checked;
                keyInputBoxRegion.Enabled = Settings.Default.AutoRegion;
            };
            keyInputBoxRegion.Enabled = Settings.Default.AutoRegion;
            keyInputBoxRegion.SetHotkey(Settings.Default.AutoRegionKeys);
            keyInputBoxRegion.HotkeyChanged += (sender, e) =>
            {
                Settings.Default.AutoRegionKeys = ((Controls.HotkeyInputBox) sender).GetJsonHotkey();
            };

            checkBoxScreenRecorder.Checked = Settings.Default.ScreenRecorderHotkeyEnabled;
            checkBoxScreenRecorder.CheckedChanged += (sender, e) =>
            {
                Settings.Default.ScreenRecorderHotkeyEnabled = ((CheckBox)sender).Checked;
                keyInputBoxScreenRecorder.Enabled = Settings.Default.ScreenRecorderHotkeyEnabled;
            };
            keyInputBoxScreenRecorder.Enabled = Settings.Default.ScreenRecorderHotkeyEnabled;
            keyInputBoxScreenRecorder.SetHotkey(Settings.Default.ScreenRecorderHotkeyKeys);
            keyInputBoxScreenRecorder.HotkeyChanged += (sender, e) =>
            {
                Settings.Default.ScreenRecorderHotkeyKeys = ((Controls.HotkeyInputBox)sender).GetJsonHotkey();
            };

            checkBoxToggleWindow.Checked = Settings.Default.ToggleWindowHotkeyEnabled;
            checkBoxToggleWindow.CheckedChanged += (sender, e) =>
            {
                Settings.Default.ToggleWindowHotkeyEnabled = ((CheckBox)sender).Checked;
                keyInputBoxToggleWindow.Enabled = Settings.Default.ToggleWindowHotkeyEnabled;
            };
            keyInputBoxToggleWindow.Enabled = Settings.Default.ToggleWindowHotkeyEnabled;
            keyInputBoxToggleWindow.SetHotkey(Settings.Default.ToggleWindowHotkeyKeys);
            keyInputBoxToggleWindow.HotkeyChanged += (sender, e) =>
            {
                Settings.Default.ToggleWindowHotkeyKeys = ((Controls.HotkeyInputBox)sender).GetJsonHotkey();
            };

            checkBoxPlugins.Checked = Settings.Default.PluginHotkeyEnabled;
            checkBoxPlugins.CheckedChanged += (sender, e) =>
            {
                Settings.Default.PluginHotkeyEnabled = ((CheckBox)sender).Checked;
                keyInputBoxPlugin.Enabled = Settings.Default.PluginHotkeyEnabled;
            };
            keyInputBoxPlugin.Enabled = Settings.Default.PluginHotkeyEnabled;
            keyInputBoxPlugin.SetHotkey(Settings.Default.PluginHotkeyKeys);
            keyInputBoxPlugin.HotkeyChanged += (sender, e) =>
            {
                Settings.Default.PluginHotkeyKeys = ((Controls.HotkeyInputBox) sender).GetJsonHotkey();
            };

            checkBoxNotifications.Checked = Settings.Default.Notifications;
            checkBoxNotifications.CheckedChanged += (sender, e) =>
            {
                Settings.Default.Notifications = ((CheckBox) sender).Checked;
            };

            checkBoxAutoClipboard.Checked = Settings.Default.AutoClipboard;
            checkBoxAutoClipboard.CheckedChanged += (sender, e) =>
            {
                Settings.Default.AutoClipboard = ((CheckBox) sender).Checked;
                checkBoxAutoClipboardDirect.Enabled = Settings.Default.AutoClipboard;
            };
            // The direct-link option depends on AutoClipboard. It is disabled, not cleared, when
            // AutoClipboard is off, so AutoClipboardEmbed keeps its value.
            checkBoxAutoClipboardDirect.Enabled = Settings.Default.AutoClipboard;
            checkBoxAutoClipboardDirect.Checked = Settings.Default.AutoClipboardEmbed;
            checkBoxAutoClipboardDirect.CheckedChanged += (sender, e) =>
            {
                Settings.Default.AutoClipboardEmbed = ((CheckBox) sender).Checked;
            };

            // The meaning is inverted. With ProxyUseInternetOptions true the box is unticked, and
            // ticking it stores false.
            checkBoxCustomConnection.Checked = !Settings.Default.ProxyUseInternetOptions;
            checkBoxCustomConnection.CheckedChanged += (sender, e) =>
            {
                Settings.Default.ProxyUseInternetOptions = !((CheckBox) sender).Checked;
            };
            // Opens FormProxy modally, blocking this form until it closes. It opens whether or not
            // checkBoxCustomConnection is ticked.
            linkLabelCustomConnection.Click += (sender, e) =>
            {
                new FormProxy().ShowDialog();
            };
        }

        /// <summary>
        /// The components container is disposed only when disposing is true. The base call still
        /// runs in both cases.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();

            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the four group boxes, all docked to the top, with layout suspended until every
        /// property is set. Top docking is applied from the last-added control first, so adding
        /// Advanced, Items, General, then Account stacks them from top to bottom as Account,
        /// General, Items, Advanced. This matches their Y positions of 12, 70, 334 and 446.
        /// </summary>
        private void InitializeComponent()
        {
            this.groupBoxAdvanced = new Uploadinator.Controls.AeroGroupBox();
            this.linkLabelCustomConnection = new wyDay.Controls.LinkLabel2();
            this.checkBoxCustomConnection = new System.Windows.Forms.CheckBox();
            this.groupBoxItems = new Uploadinator.Controls.AeroGroupBox();
            this.checkBoxAutoClipboardDirect = new System.Windows.Forms.CheckBox();
            this.checkBoxAutoClipboard = new System.Windows.Forms.CheckBox();
            this.checkBoxNotifications = new System.Windows.Forms.CheckBox();
            this.groupBoxGeneral = new Uploadinator.Controls.AeroGroupBox();
            this.keyInputBoxScreenRecorder = new Uploadinator.Controls.HotkeyInputBox();
            this.checkBoxScreenRecorder = new System.Windows.Forms.CheckBox();
            this.keyInputBoxPlugin = new Uploadinator.Controls.HotkeyInputBox();
            this.checkBoxPlugins = new System.Windows.Forms.CheckBox();
            this.keyInputBoxToggleWindow = new Uploadinator.Controls.HotkeyInputBox();
            this.checkBoxToggleWindow = new System.Windows.Forms.CheckBox();
            this.checkBoxAutoScreenshots = new System.Windows.Forms.CheckBox();
            this.keyInputBoxRegion = new Uploadinator.Controls.HotkeyInputBox();
            this.keyInputBoxClipboard = new Uploadinator.Controls.HotkeyInputBox();
            this.checkBoxRegion = new System.Windows.Forms.CheckBox();
            this.checkBoxClipboardHotkey = new System.Windows.Forms.CheckBox();
            this.checkBoxStartup = new System.Windows.Forms.CheckBox();
            this.groupBoxAccount = new Uploadinator.Controls.AeroGroupBox();
            this.buttonSignOut = new System.Windows.Forms.Button();
            this.labelSignedInAs = new System.Windows.Forms.Label();
            this.keyInputBoxWindow = new Uploadinator.Controls.HotkeyInputBox();
            this.checkBoxWindow = new System.Windows.Forms.CheckBox();
            this.groupBoxAdvanced.SuspendLayout();
            this.groupBoxItems.SuspendLayout();
            this.groupBoxGeneral.SuspendLayout();
            this.groupBoxAccount.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBoxAdvanced
            // 
            this.groupBoxAdvanced.Controls.Add(this.linkLabelCustomConnection);
            this.groupBoxAdvanced.Controls.Add(this.checkBoxCustomConnection);
            this.groupBoxAdvanced.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupBoxAdvanced.Location = new System.Drawing.Point(12, 446);
            this.groupBoxAdvanced.Name = "groupBoxAdvanced";
            this.groupBoxAdvanced.Size = new System.Drawing.Size(520, 52);
            this.groupBoxAdvanced.TabIndex = 7;
            this.groupBoxAdvanced.TabStop = false;
            this.groupBoxAdvanced.Text = "Advanced";
            // 
            // linkLabelCustomConnection
            // 
            this.linkLabelCustomConnection.ForeColor = System.Drawing.SystemColors.HotTrack;
            this.linkLabelCustomConnection.HoverColor = System.Drawing.Color.Empty;
            this.linkLabelCustomConnection.Location = new System.Drawing.Point(203, 27);
            this.linkLabelCustomConnection.Name = "linkLabelCustomConnection";
            this.linkLabelCustomConnection.RegularColor = System.Drawing.Color.Empty;
            this.linkLabelCustomConnection.Size = new System.Drawing.Size(70, 16);
            this.linkLabelCustomConnection.TabIndex = 17;
            this.linkLabelCustomConnection.Text = "Configure...";
            // 
            // checkBoxCustomConnection
            // 
            this.checkBoxCustomConnection.AutoSize = true;
            this.checkBoxCustomConnection.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.checkBoxCustomConnection.Location = new System.Drawing.Point(15, 25);
            this.checkBoxCustomConnection.Name = "checkBoxCustomConnection";
            this.checkBoxCustomConnection.Size = new System.Drawing.Size(201, 20);
            this.checkBoxCustomConnection.TabIndex = 16;
            this.checkBoxCustomConnection.Text = "Use custom connection settings";
            this.checkBoxCustomConnection.UseVisualStyleBackColor = true;
            // 
            // groupBoxItems
            // 
            this.groupBoxItems.Controls.Add(this.checkBoxAutoClipboardDirect);
            this.groupBoxItems.Controls.Add(this.checkBoxAutoClipboard);
            this.groupBoxItems.Controls.Add(this.checkBoxNotifications);
            this.groupBoxItems.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupBoxItems.Location = new System.Drawing.Point(12, 334);
            this.groupBoxItems.Name = "groupBoxItems";
            this.groupBoxItems.Size = new System.Drawing.Size(520, 112);
            this.groupBoxItems.TabIndex = 6;
            this.groupBoxItems.TabStop = false;
            this.groupBoxItems.Text = "When a drop is ready";
            // 
            // checkBoxAutoClipboardDirect
            // 
            this.checkBoxAutoClipboardDirect.AutoSize = true;
            this.checkBoxAutoClipboardDirect.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.checkBoxAutoClipboardDirect.Location = new System.Drawing.Point(23, 77);
            this.checkBoxAutoClipboardDirect.Name = "checkBoxAutoClipboardDirect";
            this.checkBoxAutoClipboardDirect.Size = new System.Drawing.Size(198, 20);
            this.checkBoxAutoClipboardDirect.TabIndex = 6;
            this.checkBoxAutoClipboardDirect.Text = "Copy direct link instead for files";
            this.checkBoxAutoClipboardDirect.UseVisualStyleBackColor = true;
            // 
            // checkBoxAutoClipboard
            // 
            this.checkBoxAutoClipboard.AutoSize = true;
            this.checkBoxAutoClipboard.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.checkBoxAutoClipboard.Location = new System.Drawing.Point(15, 51);
            this.checkBoxAutoClipboard.Name = "checkBoxAutoClipboard";
            this.checkBoxAutoClipboard.Size = new System.Drawing.Size(200, 20);
            this.checkBoxAutoClipboard.TabIndex = 5;
            this.checkBoxAutoClipboard.Text = "Copy share link to the clipboard";
            this.checkBoxAutoClipboard.UseVisualStyleBackColor = true;
            // 
            // checkBoxNotifications
            // 
            this.checkBoxNotifications.AutoSize = true;
            this.checkBoxNotifications.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.checkBoxNotifications.Location = new System.Drawing.Point(15, 25);
            this.checkBoxNotifications.Name = "checkBoxNotifications";
            this.checkBoxNotifications.Size = new System.Drawing.Size(134, 20);
            this.checkBoxNotifications.TabIndex = 1;
            this.checkBoxNotifications.Text = "Show a notification";
            this.checkBoxNotifications.UseVisualStyleBackColor = true;
            // 
            // groupBoxGeneral
            // 
            this.groupBoxGeneral.Controls.Add(this.keyInputBoxWindow);
            this.groupBoxGeneral.Controls.Add(this.checkBoxWindow);
            this.groupBoxGeneral.Controls.Add(this.keyInputBoxScreenRecorder);
            this.groupBoxGeneral.Controls.Add(this.checkBoxScreenRecorder);
            this.groupBoxGeneral.Controls.Add(this.keyInputBoxPlugin);
            this.groupBoxGeneral.Controls.Add(this.checkBoxPlugins);
            this.groupBoxGeneral.Controls.Add(this.keyInputBoxToggleWindow);
            this.groupBoxGeneral.Controls.Add(this.checkBoxToggleWindow);
            this.groupBoxGeneral.Controls.Add(this.checkBoxAutoScreenshots);
            this.groupBoxGeneral.Controls.Add(this.keyInputBoxRegion);
            this.groupBoxGeneral.Controls.Add(this.keyInputBoxClipboard);
            this.groupBoxGeneral.Controls.Add(this.checkBoxRegion);
            this.groupBoxGeneral.Controls.Add(this.checkBoxClipboardHotkey);
            this.groupBoxGeneral.Controls.Add(this.checkBoxStartup);
            this.groupBoxGeneral.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupBoxGeneral.Location = new System.Drawing.Point(12, 70);
            this.groupBoxGeneral.Name = "groupBoxGeneral";
            this.groupBoxGeneral.Size = new System.Drawing.Size(520, 264);
            this.groupBoxGeneral.TabIndex = 5;
            this.groupBoxGeneral.TabStop = false;
            this.groupBoxGeneral.Text = "General";
            // 
            // keyInputBoxScreenRecorder
            // 
            this.keyInputBoxScreenRecorder.Alt = false;
            this.keyInputBoxScreenRecorder.Control = false;
            this.keyInputBoxScreenRecorder.KeyCode = System.Windows.Forms.Keys.None;
            this.keyInputBoxScreenRecorder.Location = new System.Drawing.Point(136, 183);
            this.keyInputBoxScreenRecorder.Name = "keyInputBoxScreenRecorder";
            this.keyInputBoxScreenRecorder.Shift = false;
            this.keyInputBoxScreenRecorder.ShortcutsEnabled = false;
            this.keyInputBoxScreenRecorder.Size = new System.Drawing.Size(130, 23);
            this.keyInputBoxScreenRecorder.TabIndex = 23;
            this.keyInputBoxScreenRecorder.Text = "Ctrl + Alt + Shift + 6";
            this.keyInputBoxScreenRecorder.Windows = false;
            this.keyInputBoxScreenRecorder.WordWrap = false;
            // 
            // checkBoxScreenRecorder
            // 
            this.checkBoxScreenRecorder.AutoSize = true;
            this.checkBoxScreenRecorder.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.checkBoxScreenRecorder.Location = new System.Drawing.Point(15, 183);
            this.checkBoxScreenRecorder.Name = "checkBoxScreenRecorder";
            this.checkBoxScreenRecorder.Size = new System.Drawing.Size(109, 20);
            this.checkBoxScreenRecorder.TabIndex = 22;
            this.checkBoxScreenRecorder.Text = "Record screen:";
            this.checkBoxScreenRecorder.UseVisualStyleBackColor = true;
            // 
            // keyInputBoxPlugin
            // 
            this.keyInputBoxPlugin.Alt = false;
            this.keyInputBoxPlugin.Control = false;
            this.keyInputBoxPlugin.KeyCode = System.Windows.Forms.Keys.None;
            this.keyInputBoxPlugin.Location = new System.Drawing.Point(136, 212);
            this.keyInputBoxPlugin.Name = "keyInputBoxPlugin";
            this.keyInputBoxPlugin.Shift = false;
            this.keyInputBoxPlugin.ShortcutsEnabled = false;
            this.keyInputBoxPlugin.Size = new System.Drawing.Size(130, 23);
            this.keyInputBoxPlugin.TabIndex = 21;
            this.keyInputBoxPlugin.Text = "Ctrl + Alt + Shift + R";
            this.keyInputBoxPlugin.Windows = false;
            this.keyInputBoxPlugin.WordWrap = false;
            // 
            // checkBoxPlugins
            // 
            this.checkBoxPlugins.AutoSize = true;
            this.checkBoxPlugins.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.checkBoxPlugins.Location = new System.Drawing.Point(15, 213);
            this.checkBoxPlugins.Name = "checkBoxPlugins";
            this.checkBoxPlugins.Size = new System.Drawing.Size(104, 20);
            this.checkBoxPlugins.TabIndex = 20;
            this.checkBoxPlugins.Text = "External apps:";
            this.checkBoxPlugins.UseVisualStyleBackColor = true;
            // 
            // keyInputBoxToggleWindow
            // 
            this.keyInputBoxToggleWindow.Alt = false;
            this.keyInputBoxToggleWindow.Control = false;
            this.keyInputBoxToggleWindow.KeyCode = System.Windows.Forms.Keys.None;
            this.keyInputBoxToggleWindow.Location = new System.Drawing.Point(124, 102);
            this.keyInputBoxToggleWindow.Name = "keyInputBoxToggleWindow";
            this.keyInputBoxToggleWindow.Shift = false;
            this.keyInputBoxToggleWindow.ShortcutsEnabled = false;
            this.keyInputBoxToggleWindow.Size = new System.Drawing.Size(130, 23);
            this.keyInputBoxToggleWindow.TabIndex = 19;
            this.keyInputBoxToggleWindow.Text = "Ctrl + Alt + Shift + C";
            this.keyInputBoxToggleWindow.Windows = false;
            this.keyInputBoxToggleWindow.WordWrap = false;
            // 
            // checkBoxToggleWindow
            // 
            this.checkBoxToggleWindow.AutoSize = true;
            this.checkBoxToggleWindow.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.checkBoxToggleWindow.Location = new System.Drawing.Point(15, 103);
            this.checkBoxToggleWindow.Name = "checkBoxToggleWindow";
            this.checkBoxToggleWindow.Size = new System.Drawing.Size(117, 20);
            this.checkBoxToggleWindow.TabIndex = 18;
            this.checkBoxToggleWindow.Text = "Toggle window:";
            this.checkBoxToggleWindow.UseVisualStyleBackColor = true;
            // 
            // checkBoxAutoScreenshots
            // 
            this.checkBoxAutoScreenshots.AutoSize = true;
            this.checkBoxAutoScreenshots.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.checkBoxAutoScreenshots.Location = new System.Drawing.Point(15, 51);
            this.checkBoxAutoScreenshots.Name = "checkBoxAutoScreenshots";
            this.checkBoxAutoScreenshots.Size = new System.Drawing.Size(361, 20);
            this.checkBoxAutoScreenshots.TabIndex = 17;
            this.checkBoxAutoScreenshots.Text = "Auto-upload PrtScr screenshots (Fn+Shift+F11 on Boot Camp)";
            this.checkBoxAutoScreenshots.UseVisualStyleBackColor = true;
            // 
            // keyInputBoxRegion
            // 
            this.keyInputBoxRegion.Alt = false;
            this.keyInputBoxRegion.Control = false;
            this.keyInputBoxRegion.KeyCode = System.Windows.Forms.Keys.None;
            this.keyInputBoxRegion.Location = new System.Drawing.Point(122, 128);
            this.keyInputBoxRegion.Name = "keyInputBoxRegion";
            this.keyInputBoxRegion.Shift = false;
            this.keyInputBoxRegion.ShortcutsEnabled = false;
            this.keyInputBoxRegion.Size = new System.Drawing.Size(130, 23);
            this.keyInputBoxRegion.TabIndex = 14;
            this.keyInputBoxRegion.Text = "Ctrl + Shift + PrtScr";
            this.keyInputBoxRegion.Windows = false;
            this.keyInputBoxRegion.WordWrap = false;
            // 
            // keyInputBoxClipboard
            // 
            this.keyInputBoxClipboard.Alt = false;
            this.keyInputBoxClipboard.Control = false;
            this.keyInputBoxClipboard.KeyCode = System.Windows.Forms.Keys.None;
            this.keyInputBoxClipboard.Location = new System.Drawing.Point(176, 76);
            this.keyInputBoxClipboard.Name = "keyInputBoxClipboard";
            this.keyInputBoxClipboard.Shift = false;
            this.keyInputBoxClipboard.ShortcutsEnabled = false;
            this.keyInputBoxClipboard.Size = new System.Drawing.Size(130, 23);
            this.keyInputBoxClipboard.TabIndex = 7;
            this.keyInputBoxClipboard.Text = "Ctrl + Alt + Shift + U";
            this.keyInputBoxClipboard.Windows = false;
            this.keyInputBoxClipboard.WordWrap = false;
            // 
            // checkBoxRegion
            // 
            this.checkBoxRegion.AutoSize = true;
            this.checkBoxRegion.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.checkBoxRegion.Location = new System.Drawing.Point(15, 129);
            this.checkBoxRegion.Name = "checkBoxRegion";
            this.checkBoxRegion.Size = new System.Drawing.Size(115, 20);
            this.checkBoxRegion.TabIndex = 12;
            this.checkBoxRegion.Text = "Region capture:";
            this.checkBoxRegion.UseVisualStyleBackColor = true;
            // 
            // checkBoxClipboardHotkey
            // 
            this.checkBoxClipboardHotkey.AutoSize = true;
            this.checkBoxClipboardHotkey.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.checkBoxClipboardHotkey.Location = new System.Drawing.Point(15, 77);
            this.checkBoxClipboardHotkey.Name = "checkBoxClipboardHotkey";
            this.checkBoxClipboardHotkey.Size = new System.Drawing.Size(170, 20);
            this.checkBoxClipboardHotkey.TabIndex = 10;
            this.checkBoxClipboardHotkey.Text = "Upload clipboard content:";
            this.checkBoxClipboardHotkey.UseVisualStyleBackColor = true;
            // 
            // checkBoxStartup
            // 
            this.checkBoxStartup.AutoSize = true;
            this.checkBoxStartup.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.checkBoxStartup.Location = new System.Drawing.Point(15, 25);
            this.checkBoxStartup.Name = "checkBoxStartup";
            this.checkBoxStartup.Size = new System.Drawing.Size(114, 20);
            this.checkBoxStartup.TabIndex = 2;
            this.checkBoxStartup.Text = "Launch at login";
            this.checkBoxStartup.UseVisualStyleBackColor = true;
            // 
            // groupBoxAccount
            // 
            this.groupBoxAccount.Controls.Add(this.buttonSignOut);
            this.groupBoxAccount.Controls.Add(this.labelSignedInAs);
            this.groupBoxAccount.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupBoxAccount.Location = new System.Drawing.Point(12, 12);
            this.groupBoxAccount.Name = "groupBoxAccount";
            this.groupBoxAccount.Size = new System.Drawing.Size(520, 58);
            this.groupBoxAccount.TabIndex = 18;
            this.groupBoxAccount.TabStop = false;
            this.groupBoxAccount.Text = "Account";
            // 
            // buttonSignOut
            // 
            this.buttonSignOut.Location = new System.Drawing.Point(445, 21);
            this.buttonSignOut.Name = "buttonSignOut";
            this.buttonSignOut.Size = new System.Drawing.Size(75, 23);
            this.buttonSignOut.TabIndex = 1;
            this.buttonSignOut.Text = "Sign out";
            this.buttonSignOut.UseVisualStyleBackColor = true;
            this.buttonSignOut.Click += new System.EventHandler(this.buttonSignOut_Click);
            // 
            // labelSignedInAs
            // 
            this.labelSignedInAs.AutoSize = true;
            this.labelSignedInAs.Location = new System.Drawing.Point(12, 25);
            this.labelSignedInAs.Name = "labelSignedInAs";
            this.labelSignedInAs.Size = new System.Drawing.Size(76, 15);
            this.labelSignedInAs.TabIndex = 0;
            this.labelSignedInAs.Text = "Signed in as: ";
            // 
            // keyInputBoxWindow
            // 
            this.keyInputBoxWindow.Alt = false;
            this.keyInputBoxWindow.Control = false;
            this.keyInputBoxWindow.KeyCode = System.Windows.Forms.Keys.None;
            this.keyInputBoxWindow.Location = new System.Drawing.Point(136, 154);
            this.keyInputBoxWindow.Name = "keyInputBoxWindow";
            this.keyInputBoxWindow.Shift = false;
            this.keyInputBoxWindow.ShortcutsEnabled = false;
            this.keyInputBoxWindow.Size = new System.Drawing.Size(130, 23);
            this.keyInputBoxWindow.TabIndex = 25;
            this.keyInputBoxWindow.Text = "Ctrl + Shift + PrtScr";
            this.keyInputBoxWindow.Windows = false;
            this.keyInputBoxWindow.WordWrap = false;
            // 
            // checkBoxWindow
            // 
            this.checkBoxWindow.AutoSize = true;
            this.checkBoxWindow.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.checkBoxWindow.Location = new System.Drawing.Point(15, 155);
            this.checkBoxWindow.Name = "checkBoxWindow";
            this.checkBoxWindow.Size = new System.Drawing.Size(122, 20);
            this.checkBoxWindow.TabIndex = 24;
            this.checkBoxWindow.Text = "Window capture:";
            this.checkBoxWindow.UseVisualStyleBackColor = true;
            // 
            // FormOptions
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.ClientSize = new System.Drawing.Size(544, 502);
            this.Controls.Add(this.groupBoxAdvanced);
            this.Controls.Add(this.groupBoxItems);
            this.Controls.Add(this.groupBoxGeneral);
            this.Controls.Add(this.groupBoxAccount);
            this.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormOptions";
            this.Padding = new System.Windows.Forms.Padding(12);
            this.Text = "Options";
            this.groupBoxAdvanced.ResumeLayout(false);
            this.groupBoxAdvanced.PerformLayout();
            this.groupBoxItems.ResumeLayout(false);
            this.groupBoxItems.PerformLayout();
            this.groupBoxGeneral.ResumeLayout(false);
            this.groupBoxGeneral.PerformLayout();
            this.groupBoxAccount.ResumeLayout(false);
            this.groupBoxAccount.PerformLayout();
            this.ResumeLayout(false);

        }
    }
}
