/*
 * Carries the target screen and the medium that started a recording to the start command.
 */
using BrariVo.Common.Model;
using BrariVo.Common.UserInterface.Tracking;
using System;


namespace BrariVo.UI.Controls
{
    public class StartRecordingEventArgs : EventArgs
    {
        public ScreenInfo ScreenInfo { get; set; }
        public CampaignMedium Medium { get; set; }
    }
}
