/*
 * Defines the upload pipeline. It has a provider base class whose Upload and Replace run
 * Initialize, Prepare, PerformUpload and Complete in that order. A factory picks a provider by the
 * configuration's type. The session carries the stream, file name, source, configuration, progress
 * sink and cancellation source through every step. Replace differs from Upload only in passing the
 * existing item to Initialize and Complete.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using BrariVo.Data.Model;
using BrariVo.Data.Services.Uploading.AWS;
using CommonServiceLocator;
using ZalbeVo;

namespace BrariVo.Common.Data.Uploading
{
    public abstract class DataProviderBase
    {
        protected abstract Task Initialize(UploadSession session);
        protected abstract Task Initialize(UploadSession session, BrariVoItem item);
        protected abstract Task Prepare();
        protected abstract Task PerformUpload();
        protected abstract Task<BrariVoItem> Complete(BrariVoItem toReplace = null);

        /// <summary>
        /// Each step is awaited before the next starts, so a subclass may rely on what Initialize
        /// stored once Prepare, PerformUpload and Complete run. Complete is called here with its
        /// default null.
        /// </summary>
        public virtual async Task<BrariVoItem> Upload(UploadSession session)
        {
            await Initialize(session);
            await Prepare();
            await PerformUpload();
            return await Complete();
        }

        public virtual async Task<BrariVoItem> Replace(UploadSession session, BrariVoItem item)
        {
            await Initialize(session, item);
            await Prepare();
            await PerformUpload();
            return await Complete(item);
        }
    }

    public class DataProviderConfiguration
    {
    }

    public class DataProviderFactory
    {
        public DataProviderBase Get(DataProviderConfiguration config)
        {
            // Matching is by exact runtime type, so a subclass of AwsDataConfiguration gets null,
            // just like any other configuration.
            if (config.GetType() == typeof(AwsDataConfiguration))
            {
                return ServiceLocator.Current.GetInstance<AwsDataProvider>();
            }
            return null;
        }
    }

    public class UploadSession
    {
        public UploadSession(Guid id)
        {
            Id = id;
            // Progress<int> captures the current synchronization context here, so its handlers run
            // on the thread that created the session.
            Progress = new Progress<int>();
        }

        public UploadSession()
            : this(Guid.NewGuid())
        {
        }

        public Guid Id { get; set; }

        public System.IO.Stream ContentStream { get; set; }

        public string FileName { get; set; }

        public UploadSource UploadSource { get; set; }

        public DataProviderConfiguration Config { get; set; }

        public Progress<int> Progress { get; set; }

        public System.Threading.CancellationTokenSource CancelToken { get; set; }

        public void ReportProgress(int progress)
        {
            // Progress has a public setter and may be null; reporting is then skipped, and so is
            // the trace line.
            if (Progress == null)
            {
                return;
            }
            ((IProgress<int>)Progress).Report(progress);
            Trace.WriteLine($"Up {progress}%");
        }
    }
}
