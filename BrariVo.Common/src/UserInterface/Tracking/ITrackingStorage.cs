/*
 * Disposable sink that sends a TrackingBucket asynchronously.
 */
using BrariVo.Common.Environment;
using System;
using System.Threading.Tasks;
using System.Windows;

namespace BrariVo.Common.UserInterface.Tracking
{
    public interface ITrackingStorage : IDisposable
    {
        Task Send(TrackingBucket bucket);
    }
}
