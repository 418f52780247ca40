/*
 * Holds one tracking event's data for TrackingStorage.Send; the constructor creates Properties and
 * its setter is private, so callers add entries instead of replacing the list.
 */
using BrariVo.Common.Data;
using ZalbeVo;

namespace BrariVo.Common.UserInterface.Tracking
{
    public class TrackingBucket
    {
        public TrackingBucket()
        {
            Properties = new PropList();
        }

        public string AppName { get; set; }

        public string AppVersion { get; set; }

        public BrariVoPlan Plan { get; set; }

        public string CampaignSource { get; set; }

        public CampaignMedium? CampaignMedium { get; set; }

        public string EventName { get; set; }

        public PropList Properties { get; private set; }
    }
}
