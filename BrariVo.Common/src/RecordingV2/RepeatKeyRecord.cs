/*
 * Counts consecutive repeats of one key record and displays it as the record, then "x", then the
 * count.
 */
using System;

namespace BrariVo.Common.RecordingV2
{
    public class RepeatKeyRecord : IKeyRecord
    {
        public RepeatKeyRecord(KeyRecord Repeated)
        {
            this.Repeated = Repeated;
            // Repeat starts at 1 and this call raises it, so a new record already shows "x 2" and
            // gets its timestamp here.
            Increment();
        }

        public int Repeat { get; private set; } = 1;
        public DateTime TimeStamp { get; private set; }

        public KeyRecord Repeated { get; }

        public void Increment()
        {
            Repeat++;
            TimeStamp = DateTime.Now;
        }
        public string Display => $"{Repeated} x {Repeat}";
    }
}
