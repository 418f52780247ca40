/*
 * Holds a fixed display string as a key record, stamped with the local time when it is created.
 */
using System;

namespace BrariVo.Common.RecordingV2
{

    public class DummyKeyRecord : IKeyRecord
    {
        public DummyKeyRecord(string Display)
        {
            this.Display = Display;
            TimeStamp = DateTime.Now;
        }

        public DateTime TimeStamp { get; }

        public string Display { get; }
    }
}
