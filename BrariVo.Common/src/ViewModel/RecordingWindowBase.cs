/*
 * Base for recording-window view models. It saves the chosen recording mode and audio settings,
 * and it works out how long a video may be from the signed-in account's plan. The HD and GIF
 * helpers expect GetVideoLengthLimit to have already checked that a session and an account exist.
 */
using BrariVo.Common.Configuration;
using BrariVo.Common.Data;
using BrariVo.Common.Environment;
using BrariVo.Common.UserInterface;
using ZalbeVo;
using System;
using System.Threading;

namespace BrariVo.Common.ViewModel
{
    public abstract class RecordingWindowBase: WindowViewModelBase
    {
        protected ISettingsProvider _settings;
        protected ISessionManager _session;
        protected SynchronizationContext _syncContext;

        public RecordingWindowBase(ILogger logger, ISettingsProvider settings, ISessionManager session)
            : base(logger)
        {
            _settings = settings;
            _session = session;
            // Captures the context of the thread that builds the view model, so later work can
            // post back to it; it is null if that thread has none.
            _syncContext = SynchronizationContext.Current;
        }

        protected void SaveRecordingMode(RecordingMode mode, string defaultAudioSource, bool switchMicrophoneOn)
        {
            _settings.LastSelectedRecordingMode = mode;
            _settings.DefaultAudioSource = defaultAudioSource;
            _settings.SwitchMicrophoneOn = switchMicrophoneOn;
        }

        /// <summary>
        /// Null means no limit. Without a session and account, or for a mode other than VideoHd (Video) or
        /// VideoGif, the limit is 30 seconds.
        /// </summary>
        protected TimeSpan? GetVideoLengthLimit(RecordingMode mode)
        {
            if(_session.Session != null && _session.Session.Account != null)
                switch(mode)
                {
                    case RecordingMode.VideoHd:
                    case RecordingMode.Video:
                        return GetHdRecordingLimit();

                    case RecordingMode.VideoGif:
                        return GetGifRecordingLimit();
                }
 
            return TimeSpan.FromSeconds(30);
        }

        private TimeSpan? GetHdRecordingLimit()
        {
            // Only a positive plan limit counts: a limit of 120 gives two minutes, while a
            // missing, zero or negative limit gives null, meaning no limit.
            if(_session.Session.Account.Plan.RecordingLimit.HasValue)
                if(_session.Session.Account.Plan.RecordingLimit.Value > 0)
                    return TimeSpan.FromSeconds(_session.Session.Account.Plan.RecordingLimit.Value);

            return null;
        }

        private TimeSpan? GetGifRecordingLimit()
        {
            // A plan value is used as given, even zero; otherwise a signed-in Pro plan gets 60
            // seconds and everything else gets 15.
            if(_session.Session.Account.Plan.GifRecordingLimit.HasValue)
                return TimeSpan.FromSeconds(_session.Session.Account.Plan.GifRecordingLimit.Value);

            if(_session.IsSignedIn && _session.Session.Account.Plan.IsPro)
                return TimeSpan.FromSeconds(60);

            return TimeSpan.FromSeconds(15);
        }
    }
}
