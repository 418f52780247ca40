/*
 * Creates upload sessions and hands each one to the data provider that the DataProviderFactory
 * picks from the session's Config. Sessions built here always get a new AwsDataConfiguration and
 * their own CancellationTokenSource, so the caller can cancel through session.CancelToken while
 * the provider runs. Once a stream is placed in a session, the session owns it, and
 * AwsDataProvider disposes it when the upload completes.
 */
using BrariVo.Common.Data.Uploading;
using ZalbeVo;
using BrariVo.Data.Core;
using BrariVo.Data.Model;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.IO;

namespace BrariVo.Data.Services
{
    public class FileUploaderService:AuthorizedServiceBase
    {
        private DataProviderFactory _providerFactory;

        public FileUploaderService(IBrariVoContextLocator contextLocator, DataProviderFactory providerFactory):base(contextLocator)
        {
            _providerFactory = providerFactory;
        }

        /// <summary>
        /// Runs CreateSession and then Upload(session); the caller never receives the session, so
        /// it cannot cancel this upload.
        /// </summary>
        public Task<BrariVoItem> Upload(string fileName, Stream contentStream, UploadSource uploadSource)
        {
            var session = CreateSession(fileName, contentStream, uploadSource);
            return Upload(session);
        }

        /// <summary>
        /// Use this overload when the caller must keep the session in order to cancel it.
        /// </summary>
        public Task<BrariVoItem> Upload(UploadSession session)
        {
            var provider = _providerFactory.Get(session.Config);
            return provider.Upload(session);
        }

        /// <summary>
        /// The provider receives the existing item so the new content can target that item's slug.
        /// </summary>
        public Task<BrariVoItem> Replace(UploadSession session, BrariVoItem item)
        {
            var provider = _providerFactory.Get(session.Config);
            return provider.Replace(session, item);
        }

        /// <summary>
        /// Create session to upload file by path
        /// </summary>
        /// <param name="filePath">Path to file to upload</param>
        /// <param name="uploadSource">Upload source</param>
        public UploadSession CreateSession(string filePath, UploadSource uploadSource)
        {
            var fileName = Path.GetFileName(filePath);
            // Opening with FileShare.ReadWrite lets a file that is still open for writing
            // elsewhere be read. A missing file throws here, before any session exists.
            var contentStream = File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            return CreateSession(fileName, contentStream, uploadSource);
        }

        /// <summary>
        /// Create session to upload file by file content stream
        /// </summary>
        /// <param name="fileName">file name</param>
        /// <param name="contentStream">Stream with file content</param>
        /// <param name="uploadSource">Upload source</param>
        public UploadSession CreateSession(string fileName, Stream contentStream, UploadSource uploadSource)
        {
            var session = new UploadSession()
            {
                FileName = fileName,
                ContentStream = contentStream,
                UploadSource = uploadSource,
                Config = new Uploading.AWS.AwsDataConfiguration(),
                CancelToken = new CancellationTokenSource(),
            };
            return session;
        }
    }
}
