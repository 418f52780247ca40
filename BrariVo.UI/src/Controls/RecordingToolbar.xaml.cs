/*
 * Code-behind for the recording toolbar. On load it sets the multi-monitor flag and builds
 * tooltips from the configured hotkeys. Clicks on the toolbar buttons and on the taskbar thumbnail
 * buttons become calls to the view model's Start, Pause, Finish and Cancel commands. When the
 * orientation changes, it moves the controls to new grid cells and swaps their styles. Every
 * handler reads the view model through `DataContext`, and the screen-switch and mouse-up handlers
 * need `Manager` to be assigned from outside. A full-screen start can shrink the window almost
 * fully above the screen and attach a taskbar thumbnail toolbar, and a close handler then turns
 * closing during recording into a cancel.
 */
using BrariVo.Common.Configuration;
using BrariVo.Common.Environment;
using BrariVo.Common.Model;
using BrariVo.Common.UserInterface.Tracking;
using BrariVo.UI.Localization;
using BrariVo.UI.ViewModels;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Shell;
using System.Windows.Threading;

namespace BrariVo.UI.Controls
{
    public partial class RecordingToolbar : UserControl
    {
        /// <summary>
        /// Assigned from outside; the screen-switch and mouse-up handlers dereference it without a
        /// null check.
        /// </summary>
        public RecordingToolbarManager Manager { get; set; }

        /// <summary>
        /// Hard cast of `DataContext`, so a `DataContext` of another type throws
        /// `InvalidCastException`.
        /// </summary>
        private RecordingToolbarViewModel ViewModel
        {
            get { return (RecordingToolbarViewModel)DataContext; }
        }

        /// <summary>
        /// Finds the screen an element is on; shared by the start, switch, mouse-up and thumbnail
        /// handlers.
        /// </summary>
        ScreenHelper _screenHelper = new ScreenHelper();

        public RecordingToolbar()
        {
            InitializeComponent();

            Loaded += RecordingToolbar_Loaded;
        }

        void RecordingToolbar_Loaded(object sender, RoutedEventArgs e)
        {
            // Set from the WinForms screen count, so two or more attached screens give true.
            ViewModel.IsMultiMunitorSystem = System.Windows.Forms.Screen.AllScreens.Length > 1;
            var settings = CommonServiceLocator.ServiceLocator.Current.GetInstance<ISettingsProvider>();
            // The hotkey text is joined directly in front of the localized caption, with no
            // separator added here.
            StartButton.ToolTip = settings.StartRecordingHotKey.ToString() +
                            Captions.Tooltip_Recording_StartRecording;
            FinishButton.ToolTip = settings.FinishRecordingHotKey.ToString() +
                            Captions.Tooltip_Recording_FinishRecording;
        }

        /// <summary>
        /// Opens the button's own context menu, anchored to that button and placed above it; the
        /// sender must be a `Button` that has a `ContextMenu`.
        /// </summary>
        private void ContextMenu_Sources_Click(object sender, RoutedEventArgs e)
        {
            (sender as Button).ContextMenu.IsEnabled = true;
            (sender as Button).ContextMenu.PlacementTarget = (sender as Button);
            (sender as Button).ContextMenu.Placement = PlacementMode.Top;
            (sender as Button).ContextMenu.IsOpen = true;
        }

        public void StartRecording()
        {
            // Passes null event args, which `Start_Click` maps to the `UnknownTelemetryWindow`
            // medium instead of `Toolbar`.
            Start_Click(StartButton, null);
        }

        private void Start_Click(object sender, RoutedEventArgs e)
        {
            // The screen under the clicked button becomes the recording target carried in the
            // start args.
            ScreenInfo screenInfo = _screenHelper.GetScreenInfo((sender as Button));

            var toolbarWindow = Window.GetWindow(this);

            // The encoding and audio source panels are disabled before the start command runs.
            StackPanel_Encoding.IsEnabled = false;
            StackPanelAudioSources.IsEnabled = false;

            if (ViewModel.IsFullScreenChecked)
            {
                if (ViewModel.MinimizeSystembarRecordingFullScreen) // Minimize the Recording Toolbar
                {
                    if (toolbarWindow != null)
                    {
                        // Leaves only two units of the window visible at the top edge; for
                        // example, an `ActualHeight` of 60 gives a `Top` of -58. `ShowInTaskbar`
                        // makes the thumbnail buttons reachable.
                        toolbarWindow.Top = 2 - toolbarWindow.ActualHeight;
                        toolbarWindow.Left = 0;
                        toolbarWindow.SizeToContent = SizeToContent.Width;

                        toolbarWindow.ShowInTaskbar = true;
                    }

                    VisualStateManager.GoToState(this, "FullScreen_Recording_Minimized", false);

                    if (toolbarWindow != null)
                    {
                        var info = (TaskbarItemInfo)Resources["taskbarItemInfo"];
                        // Thumbnail button 0 is the webcam toggle, and its image and text are set
                        // from the current webcam flag so they match what `webcamThumb_Click`
                        // shows.
                        var webcamThumb = info.ThumbButtonInfos[0];
                        if (ViewModel.IsShowingWebcamChecked)
                        {
                            webcamThumb.ImageSource = (System.Windows.Media.ImageSource)Resources["webcamOnImg"];
                            webcamThumb.Description = "Enable webcam";
                        }
                        else
                        {
                            webcamThumb.ImageSource = (System.Windows.Media.ImageSource)Resources["webcamOffImg"];
                            webcamThumb.Description = "Disable webcam";
                        }

                        Binding binding = new Binding
                        {
                            Source = info
                        };
                        // Binding the window's `TaskbarItemInfo` to the resource makes the
                        // thumbnail buttons appear; the close handler is attached only on this
                        // minimized full-screen path.
                        toolbarWindow.SetBinding(Window.TaskbarItemInfoProperty, binding);
                        toolbarWindow.Closing += Window_Closing;
                    }
                }
                else
                {
                    if (toolbarWindow != null)
                    {
                        toolbarWindow.SizeToContent = SizeToContent.Width;
                    }
                    VisualStateManager.GoToState(this, "FullScreen_Recording", false);
                }
            }

            var startArgs = new StartRecordingEventArgs
            {
                ScreenInfo = screenInfo,
                Medium = e == null ? CampaignMedium.UnknownTelemetryWindow : CampaignMedium.Toolbar
            };

            ViewModel.StartCommand.Execute(startArgs);
        }

        /// <summary>
        /// While recording, the close is cancelled, the taskbar button is hidden and recording is
        /// cancelled instead. When not recording, the window closes normally. The sender must be a
        /// `ToolbarWindow`.
        /// </summary>
        void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (ViewModel.IsRecording)
            {
                (sender as ToolbarWindow).ShowInTaskbar = false;
                e.Cancel = true;
                if (ViewModel.IsRecording)
                {
                    ViewModel.CancelCommand.Execute(CampaignMedium.Toolbar);
                }
            }
        }

        private void PauseButton_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.PauseCommand.Execute(CampaignMedium.Toolbar);
        }

        private void Finish_Click(object sender, RoutedEventArgs e)
        {
            // Passes a null parameter, while `finishThumb_Click` passes the `Toolbar` medium.
            ViewModel.FinishCommand.Execute(null);
        }

        /// <summary>
        /// Places the five containers in list order along one grid axis, using each one's index as
        /// its position and putting it at 0 on the other axis. For example, `StackPanel_Recording`
        /// at index 3 goes to column 3 when horizontal and row 3 when vertical.
        /// </summary>
        public void ChangeOrientation(Orientation orientation)
        {
            var controlsContainers = new List<FrameworkElement>{
                    CheckBox_FullScreen,
                    StackPanel_Encoding,
                    StackPanel_AudioWebCamSources,
                    StackPanel_Recording,
                    TextBlock_Progress};

            // These defaults give the horizontal layout; the vertical branch swaps rows and
            // columns.
            Action<UIElement, int> placeControlHorizontal = (u, i) => Grid.SetColumn(u, i);
            Action<UIElement> placeControlVertical = u => Grid.SetRow(u, 0);
            if (orientation == Orientation.Vertical)
            {
                placeControlHorizontal = (u, i) => Grid.SetRow(u, i);
                placeControlVertical = u => Grid.SetColumn(u, 0);

                // Vertically, Start and Pause share row 0, Finish is in row 1 and Cancel in row 2,
                // all in column 0.
                CancelButton.SetValue(Grid.ColumnProperty, 0);
                FinishButton.SetValue(Grid.ColumnProperty, 0);
                StartButton.SetValue(Grid.ColumnProperty, 0);
                PauseButton.SetValue(Grid.ColumnProperty, 0);

                CancelButton.SetValue(Grid.RowProperty, 2);
                FinishButton.SetValue(Grid.RowProperty, 1);
                StartButton.SetValue(Grid.RowProperty, 0);
                PauseButton.SetValue(Grid.RowProperty, 0);

                StackPanel_Recording.Margin = new Thickness(0, 30, 0, 0);
                CancelButton_Icon.Visibility = Visibility.Collapsed;
            }
            else
            {
                // Horizontally, Cancel is in column 0, Finish in column 1, and Start and Pause
                // share column 2.
                CancelButton.SetValue(Grid.ColumnProperty, 0);
                FinishButton.SetValue(Grid.ColumnProperty, 1);
                StartButton.SetValue(Grid.ColumnProperty, 2);
                PauseButton.SetValue(Grid.ColumnProperty, 2);

                CancelButton.SetValue(Grid.RowProperty, 0);
                FinishButton.SetValue(Grid.RowProperty, 0);
                StartButton.SetValue(Grid.RowProperty, 0);
                PauseButton.SetValue(Grid.RowProperty, 0);

                TextBlock_Progress.SetValue(Grid.ColumnProperty, 5);

                StackPanel_Recording.Margin = new Thickness(50, 0, 0, 0);
                CancelButton_Icon.Visibility = Visibility.Visible;
            }

            for (int i = 0; i < controlsContainers.Count; i++)
            {
                placeControlHorizontal(controlsContainers[i], i);
                placeControlVertical(controlsContainers[i]);
            }

            // Style keys get the orientation name appended, for example
            // `Separator_Style_Vertical`.
            Rectangle_Separator_1.Style = GetResource<Style>("Separator_Style", orientation);
            Rectangle_Separator_2.Style = GetResource<Style>("Separator_Style", orientation);
            TextBlock_Progress.Style = GetResource<Style>("Progress_Style", orientation);
            TextBlock_Progress.HorizontalAlignment = orientation == Orientation.Horizontal ? HorizontalAlignment.Right : HorizontalAlignment.Center;

            StackPanel_Encoding.Style = GetResource<Style>("StackPanel_Encoding_Style", orientation);
            StackPanel_AudioWebCamSources.Style = GetResource<Style>("StackPanel_Encoding_Style", orientation);

            // The full-screen visual state takes precedence over the orientation state.
            if (ViewModel.IsFullScreenChecked)
            {
                VisualStateManager.GoToState(this, "FullScreen", false);
            }
            else
            {
                VisualStateManager.GoToState(this, orientation.ToString(), false);
            }
        }


        /// <summary>
        /// Builds the key as `key_Orientation`, or `key_FullScreen` when `isFullScreen` is true,
        /// and casts the resource found in this control's `Resources`.
        /// </summary>
        private T GetResource<T>(string key, Orientation o, bool isFullScreen = false)
        {
            if (isFullScreen)
            {
                return (T)Resources[key + "_FullScreen"];

            }

            return (T)Resources[key + "_" + o.ToString()];
        }

        private void CheckBox_FullScreen_Click(object sender, RoutedEventArgs e)
        {
            // Only checking the box re-reads the screen count; unchecking or an indeterminate
            // state changes nothing.
            if (CheckBox_FullScreen.IsChecked.HasValue)
            {
                if (CheckBox_FullScreen.IsChecked.Value)
                {
                    ViewModel.IsMultiMunitorSystem = System.Windows.Forms.Screen.AllScreens.Length > 1;
                }
            }
        }

        private void SwitchScreenButton_Click(object sender, RoutedEventArgs e)
        {
            // Moves the toolbar to the next screen in `AllScreens` order, wrapping around. With
            // three screens, index 2 goes to 0 and index 0 goes to 1. If the current screen is not
            // found, the index stays 0 and the toolbar moves to index 1. With one screen it stays
            // at 0.
            var screens = System.Windows.Forms.Screen.AllScreens;
            // Find the Screen where we are for now
            var currentScreenInfo = _screenHelper.GetScreenInfo(RecTool);
            int index = 0;

            for (int i = 0; i < screens.Length; i++)
            {
                if (screens[i].Equals(currentScreenInfo.Screen))
                {
                    index = i;
                }
            }

            if (index.Equals(screens.Length - 1))
            {
                index = 0;
            }
            else
            {
                index++;
            }

            var nextScreen = screens[index];

            // Passes the toolbar's current width, which the manager uses to relocate the
            // full-screen bar.
            this.Manager.RelocateFullbarScreen(nextScreen, this.RecTool.ActualWidth);
        }

        private void RecTool_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Runs only in full-screen mode before recording and with a screen already selected;
            // it moves the webcam thumbnail when the toolbar was released over a different screen.
            if (!ViewModel.IsRecording && ViewModel.IsFullScreenChecked && Manager.CurrentScreenSelected != null)
            {
                ScreenInfo screenInfo = _screenHelper.GetScreenInfo(StartButton);
                if (screenInfo.Screen != Manager.CurrentScreenSelected)
                {
                    Manager.MoveWebcamThumbToOtherScreen(screenInfo.Screen);
                }
            }
        }

        private void startThumb_Click(object sender, EventArgs e)
        {
            ThumbButtonInfo thumb = sender as ThumbButtonInfo;

            // Works as a pause/resume toggle. When paused, the start command resumes recording and
            // the icon becomes pause; otherwise recording pauses and the icon becomes play.
            if (ViewModel.IsPaused)
            {
                ScreenInfo screenInfo = _screenHelper.GetScreenInfo(StartButton);

                var startArgs = new StartRecordingEventArgs
                {
                    ScreenInfo = screenInfo,
                    Medium = e == null ? CampaignMedium.UnknownTelemetryWindow : CampaignMedium.Toolbar
                };

                ViewModel.StartCommand.Execute(startArgs);
                thumb.ImageSource = (System.Windows.Media.ImageSource)Resources["pauseImg"];
                thumb.Description = "Pause recording";
            }
            else
            {
                ViewModel.PauseCommand.Execute(CampaignMedium.Toolbar);
                thumb.ImageSource = (System.Windows.Media.ImageSource)Resources["playImg"];
                thumb.Description = "Resume recording";
            }
        }

        private void cancelThumb_Click(object sender, EventArgs e)
        {
            // Cancels only while recording; otherwise the click does nothing.
            if (ViewModel.IsRecording)
            {
                ViewModel.CancelCommand.Execute(CampaignMedium.Toolbar);
            }
        }

        private void finishThumb_Click(object sender, EventArgs e)
        {
            ViewModel.FinishCommand.Execute(CampaignMedium.Toolbar);
        }

        private void webcamThumb_Click(object sender, EventArgs e)
        {
            ThumbButtonInfo thumb = sender as ThumbButtonInfo;

            // Flips the webcam flag and swaps the thumbnail image and text, using the same pairing
            // as the initial setup in `Start_Click`.
            if (ViewModel.IsShowingWebcamChecked)
            {
                ViewModel.IsShowingWebcamChecked = false;
                thumb.ImageSource = (System.Windows.Media.ImageSource)Resources["webcamOffImg"];
                thumb.Description = "Disable webcam";
            }
            else
            {
                ViewModel.IsShowingWebcamChecked = true;
                thumb.ImageSource = (System.Windows.Media.ImageSource)Resources["webcamOnImg"];
                thumb.Description = "Enable webcam";
            }

        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Cancels regardless of the recording state, unlike the thumbnail cancel.
            ViewModel.CancelCommand.Execute(CampaignMedium.Toolbar);
        }
    }
}
