using System;
using System.Collections.Generic;
using BrariVo.Common.Data;
using BrariVo.Common.UserInterface.Tracking;
using BrariVo.UI.Controls;
using BrariVo.UI.ViewModels;
using Xunit;

namespace BrariVo.Tests.UI
{
    /// <summary>
    /// The recording toolbar's rules that ScreenRecordingViewModel relies on: which audio source
    /// a recording starts with, and what start, pause, finish and full screen report.
    /// </summary>
    public class RecordingToolbarTests
    {
        readonly RecordingToolbarViewModel _toolbar = new RecordingToolbarViewModel(null);
        readonly List<string> _events = new List<string>();

        public RecordingToolbarTests()
        {
            _toolbar.AudioSourceChanged += (s, e) => _events.Add("audio " + e.Data.DeviceName);
            _toolbar.StartExecuted += (s, e) => _events.Add("start " + e.Medium);
            _toolbar.PauseExecuted += (s, e) => _events.Add("pause " + e.Data);
            _toolbar.FinishExecuted += (s, e) => _events.Add("finish " + e.Data);
            _toolbar.FullScreenModeChanged += (s, e) => _events.Add("full screen " + _toolbar.Mode);
        }

        [Fact]
        public void AudioSource_IsTheSavedOne_ElseTheFirst()
        {
            var sources = new List<AudioSource> { new AudioSource { DeviceName = "Mic" }, new AudioSource { DeviceName = "Headset" } };

            _toolbar.SetAudioSources(sources, "Headset");
            _toolbar.SetAudioSources(sources, "Unplugged");
            _toolbar.SetAudioSources(new List<AudioSource>(), "Mic");

            Assert.Equal(new[] { "audio Headset", "audio Mic" }, _events);
            Assert.Equal("Mic", _toolbar.DefaultAudioSource);
        }

        [Fact]
        public void PauseThenStart_Resumes_AndFinishFromTheButtonCountsAsToolbar()
        {
            _toolbar.PauseCommand.Execute(CampaignMedium.Hotkey);
            Assert.True(_toolbar.IsPaused);
            _toolbar.StartCommand.Execute(new StartRecordingEventArgs { Medium = CampaignMedium.Toolbar });
            _toolbar.FinishCommand.Execute(null);
            _toolbar.FullScreenCommand.Execute(null);

            Assert.False(_toolbar.IsPaused);
            Assert.Equal(new[] { "pause Hotkey", "start Toolbar", "finish Toolbar", "full screen Fullscreen" }, _events);
        }

        [Fact]
        public void FormatBoxes_PickTheModeTheRecordingIsProcessedIn()
        {
            _toolbar.RecordingMode = RecordingMode.VideoHd; // the settings' default
            Assert.Equal(RecordingMode.Video, _toolbar.RecordingMode);
            Assert.True(_toolbar.IsHdChecked);

            _toolbar.IsGifChecked = true;
            _toolbar.IsGifChecked = false;
            Assert.Equal(RecordingMode.Gif, _toolbar.RecordingMode);
            Assert.False(_toolbar.IsHdChecked);

            _toolbar.IsScreenshotChecked = true;
            Assert.Equal(RecordingMode.Screenshot, _toolbar.RecordingMode);
        }
    }
}
