/*
 * A recorded key event: when it happened and the text to display for it.
 */
using System;

namespace BrariVo.Common.RecordingV2
{
    public interface IKeyRecord
    {
        DateTime TimeStamp { get; }
        string Display { get; }
    }
}
