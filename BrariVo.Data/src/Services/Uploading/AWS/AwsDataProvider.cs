/*
 * Uploads a session's file to Amazon S3 with a multipart form POST, then asks the item service for
 * the resulting item. Initialize validates the session and fetches upload parameters and limits,
 * from GetNewItem or, when replacing an item, from GetEditItem. Prepare builds the HttpWebRequest
 * with the form header and footer, and PerformUpload streams the header, file bytes and footer.
 * Complete reads the 303 redirect and turns its Location into the finalization URL. The steps
 * share state through fields and must run in that order, because each one uses what the one before
 * stored. Each step wraps its failures in its own upload exception, except cancellation and a set
 * of service and socket exceptions, which pass through.
 */
using BrariVo.Common.Data.Uploading;
using BrariVo.Data.Core;
using BrariVo.Data.Model;
using BrariVo.Data.Exceptions;
using BrariVo.Data.Uploading;
using ZalbeVo;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Globalization;
using System.Net;
using System.IO;
using System.Web;
using System.Collections.Specialized;
using System.Threading;
using System.Threading.Tasks;
using System.Net.Sockets;

namespace BrariVo.Data.Services.Uploading.AWS
{
    /// <summary>
    ///  Aws S3 specified data provider
    /// </summary>
    public class AwsDataProvider : DataProviderBase, IDisposable
    {
        private IProxyHelper _proxy;
        private ItemService _itemService;
        /// <summary>
        /// Set by Initialize; every later step and EnsureNotCancelled read it, so none of them may
        /// run first.
        /// </summary>
        private UploadSession _session;
        private AwsDataConfiguration _config;
        private HttpWebRequest _request;
        /// <summary>
        /// Form bytes written before and after the file content. CreateRequest builds them and
        /// PerformUpload writes them, and their lengths count toward ContentLength.
        /// </summary>
        private byte[] _header;
        private byte[] _footer;
        private bool disposedValue = false; // To detect redundant calls

        /// <summary>
        /// Creates instance
        /// </summary>
        public AwsDataProvider(IProxyHelper proxy, ItemService itemService)
        {
            _proxy = proxy;
            _itemService = itemService;
        }

        /// <summary>
        /// A new upload: there is no item to replace, so Initialize fetches fresh upload
        /// parameters.
        /// </summary>
        protected override Task Initialize(UploadSession session)
        {
            return Initialize(session, null);
        }

        /// <summary>
        /// Checks the session, then gets the target URL and form parameters, failing early if the
        /// account may not upload this file. The argument checks run before the try, so their
        /// ArgumentNullExceptions reach the caller unwrapped.
        /// </summary>
        protected override async Task Initialize(UploadSession session, BrariVoItem item)
        {
            if (session == null)
            {
                throw new ArgumentNullException(nameof(session));
            }
            if (session.Config == null)
            {
                throw new ArgumentNullException("session.Config", "session configuration can't be empty");
            }
            if (session.ContentStream == null)
            {
                throw new ArgumentNullException("session.ContentStream", "content stream missing");
            }
            if (string.IsNullOrWhiteSpace(session.FileName))
            {
                throw new ArgumentNullException("session.FileName", "file name is not valid");
            }
            _session = session;
            if (!string.IsNullOrEmpty(_session.FileName))
            {
                // The name is URL-decoded, so "a%20b.txt" and "a+b.txt" both become "a b.txt" in
                // the form's filename.
                _session.FileName = HttpUtility.UrlDecode(_session.FileName);
            }

            // This check sits outside the try, so a cancellation here surfaces as
            // OperationCanceledException, not as UploadInitializationException.
            EnsureNotCancelled();
            try
            {
                // A session whose Config is not an AwsDataConfiguration fails this cast and is
                // reported as UploadInitializationException.
                _config = (AwsDataConfiguration)_session.Config;
                BrariVoNewItem newItem = null;
                if (item == null)
                {
                    newItem = await _itemService.GetNewItem();
                }
                else
                {
                    // Replacing needs the item's slug; because this check is inside the try, its
                    // exception reaches the caller wrapped.
                    if (string.IsNullOrEmpty(item.GetSlug()))
                    {
                        throw new ArgumentNullException("item.slug", "slug is null");
                    }
                    BrariVoEditItem edit = await _itemService.GetEditItem(item);
                    newItem = edit;
                    // The slug from the edit response is stored on the config object that the
                    // session still references.
                    _config.Slug = edit.Slug;
                }
                //If requested uploading for this type of file in not allowed in account
                if (newItem.BlockedFileType)
                {
                    throw new UploadFileTypeNotAllowedException();
                }
                //If acount upload limit is reached
                if (newItem.UploadsRemaining == 0.0 || newItem.HardLimitReached)
                {
                    throw new UploadCountLimitExceededException();
                }

                //If maximuum file size is exceeded
                if (newItem.MaximumUploadSize > 0 && session.ContentStream.Length > newItem.MaximumUploadSize)
                {
                    throw new UploadFileSizeLimitExceededException(newItem.MaximumUploadSize);
                }

                // The upload URL is taken with https forced, and the form parameters are kept for
                // CreateHeader.
                _config.RequestUri = new Uri(newItem.GetUrlHttpsForced());
                _config.Params = newItem.Params;
            }
            catch (BrariVoBadRequestException)
            {
                // These service, connection and socket exceptions are rethrown unchanged so
                // callers can handle them by type. They must stay above the general catch, which
                // would otherwise wrap them.
                throw;
            }
            catch (BrariVoInvalidDataException)
            {
                throw;
            }
            catch (BrariVoOutdatedAppVersionException)
            {
                throw;
            }
            catch (BrariVoAccessDeniedException)
            {
                throw;
            }
            catch (BrariVoNotFoundException)
            {
                throw;
            }
            catch (BrariVoConnectionException)
            {
                throw;
            }
            catch (SocketException)
            {
                throw;
            }
            catch (Exception ex) when (!(ex is UploadInitializationException))
            {
                // Everything else is wrapped, but UploadInitializationException and its
                // UploadLimitException subclasses pass through as thrown, so limit refusals keep
                // their DisplayMesssage.
                throw new UploadInitializationException("Upload initialization fail", ex);
            }
        }

        protected override Task Prepare()
        {
            EnsureNotCancelled();
            try
            {
                // Building the request also fills _header and _footer, which PerformUpload needs.
                _request = CreateRequest();
            }
            catch (Exception ex)
            {
                throw new UploadPreparationException("Preparation failed", ex);
            }

            // The step does no asynchronous work, so a completed task satisfies the override.
            return Task.FromResult(true);
        }

        protected override async Task PerformUpload()
        {
            EnsureNotCancelled();
            try
            {
                // Write buffering is off, so bytes are sent as they are written and must add up
                // exactly to the ContentLength set in CreateRequest.
                using (var requestStream = await _request.GetRequestStreamAsync())
                {
                    await requestStream.WriteAsync(_header, 0, _header.Length);
                    var contentStream = _session.ContentStream;
                    if (contentStream != null)
                    {
                        // Reads up to 4096 bytes at a time, or fewer for shorter files; an empty
                        // stream gets a zero-length buffer and the loop ends at once.
                        byte[] buffer = new byte[Math.Min(4096, contentStream.Length)];
                        var cycles = 0;
                        int readedBytes;
                        while ((readedBytes = await contentStream.ReadAsync(buffer, 0, buffer.Length)) != 0)
                        {
                            // Cancellation is checked before each chunk is written, so a cancel
                            // takes effect within one buffer.
                            EnsureNotCancelled();
                            await requestStream.WriteAsync(buffer, 0, readedBytes);
                            ReportProgress(cycles, readedBytes, contentStream.Length);
                            cycles++;
                        };
                        // After the loop, progress is set to 100 whatever the last computed value
                        // was.
                        ReportProgress(100);
                    }
                    // The footer that closes the multipart body is written synchronously, after
                    // the file bytes.
                    requestStream.Write(_footer, 0, _footer.Length);
                }               
            }
            catch (OperationCanceledException)
            {
                // Rethrown first so the general catch below does not wrap cancellations.
                throw;
            }
            catch (WebException wex) when (wex.Status == WebExceptionStatus.RequestCanceled)
            {
                // A request aborted with RequestCanceled status is reported as an ordinary
                // cancellation.
                throw new OperationCanceledException();
            }
            catch (Exception ex)
            {
                throw new UploadInProgressException("Upload in progress fail", ex);
            }
        }

        /// <summary>
        /// Reads the response and returns the final item, or null when the status is not 303 See
        /// Other. The content stream is disposed however this step ends.
        /// </summary>
        protected async override Task<BrariVoItem> Complete(BrariVoItem toReplace)
        {
            EnsureNotCancelled();
            try
            {
                // HttpWebRequest throws WebException for error statuses, and that exception ends
                // up wrapped in UploadCompletionException below.
                var response = (HttpWebResponse)await _request.GetResponseAsync();
                // Automatic redirects are off, so the 303 arrives here and its Location can be
                // rewritten before being followed through the item service.
                if (response != null && response.StatusCode == HttpStatusCode.SeeOther)
                {
                    var url = BuildFinalizationUrl(response, toReplace);
                    response.Dispose();
                    // The response is disposed before this awaited call, so it is not held open
                    // while the item loads.
                    var item = await _itemService.GetItemAsync(url);
                    return item;
                }
                response?.Dispose();
                return null;
            }
            catch (BrariVoBadRequestException)
            {
                throw;
            }
            catch (BrariVoInvalidDataException)
            {
                throw;
            }
            catch (BrariVoOutdatedAppVersionException)
            {
                throw;
            }
            catch (BrariVoAccessDeniedException)
            {
                throw;
            }
            catch (BrariVoNotFoundException)
            {
                throw;
            }
            catch (BrariVoConnectionException)
            {
                throw;
            }
            catch (SocketException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new UploadCompletionException("Upload completion fail", ex);
            }
            finally
            {
                // Closes the stream on success and on every failure; Dispose closes it again if
                // called afterwards.
                _session.ContentStream.Dispose();
            }
        }

        /// <summary>
        /// Throws OperationCanceledException once the session's token is cancelled; it reads
        /// _session, so it only works after Initialize.
        /// </summary>
        private void EnsureNotCancelled()
        {
            _session.CancelToken.Token.ThrowIfCancellationRequested();
        }

        /// <summary>
        /// Finalization step - building URL to check file consistence on Amazon servers and response
        /// (which containes metadata and created (or replaced) brariVo item) from server
        /// </summary>
        /// <param name="response">Response from Aws service</param>
        /// <returns>Finalization service URL</returns>
        private string BuildFinalizationUrl(HttpWebResponse response, BrariVoItem toReplace = null)
        {
            // Starts from the redirect's Location header, keeps its query values and adds
            // upload_source as the name of the session's enum member.
            UriBuilder uri = new UriBuilder(response.Headers["Location"]);
            var collection = HttpUtility.ParseQueryString(uri.Query);
            //Sets special source
            collection["upload_source"] = Enum.GetName(typeof(UploadSource), _session.UploadSource);
            // When replacing, the path becomes /annotations/s3, and both slug and parent_slug are
            // set to the replaced item's slug, overriding any slug already in the Location.
            if (toReplace != null)
            {
                //Do replace
                uri.Path = "/annotations/s3";
                collection["parent_slug"] = collection["slug"] = toReplace.GetSlug();
            }
            // Calling ToString on the parsed collection re-encodes its values into a query string.
            uri.Query = collection.ToString();
            return uri.ToString();
        }

        /// <summary>
        /// Create web request, which used to upload file data
        /// </summary>
        private HttpWebRequest CreateRequest()
        {
            // Set up for a long streamed upload: no timeout, no write buffering, no 100-continue
            // handshake, and no automatic redirect, which Complete relies on to see the 303.
            var request = (HttpWebRequest)WebRequest.Create(_config.RequestUri);
            request.Proxy = _proxy.Reload();
            request.Timeout = -1;
            request.AllowWriteStreamBuffering = false;
            request.Method = "POST";
            request.ServicePoint.Expect100Continue = false;
            request.AllowAutoRedirect = false;
            // The boundary is built from the current time, so it differs per request; the header,
            // the footer and ContentType must all use this same value.
            var boundary = CreateBoundary(DateTime.Now);
            request.ContentType = "multipart/form-data; boundary=" + boundary;
            _header = CreateHeader(boundary);
            _footer = CreateFooter(boundary);
            // With write buffering off, ContentLength must be set before any bytes are written; it
            // equals header plus stream length plus footer.
            var contentLength = GetContentLength(_header, _session.ContentStream, _footer);
            request.ContentLength = contentLength;
            return request;
        }

        /// <summary>
        /// Create request header
        /// </summary>
        private byte[] CreateHeader(string boundary)
        {
            StringBuilder headerData = new StringBuilder();
            var parameters = _config.Params;
            //load header form server response
            NameValueCollection headersData = new NameValueCollection()
            {
                {"signature", parameters.signature },
                {"acl", parameters.acl },
                {"policy", parameters.policy },
                {"success_action_redirect", parameters.success_action_redirect },
                {"key", parameters.key },
                {"AWSAccessKeyId", parameters.AWSAccessKeyId }
            };
            List<string> headerItems = new List<string>();
            // Each parameter becomes its own form part, in the order listed; a null parameter
            // gives no values from GetValues and is left out.
            foreach (var headerKey in headersData.AllKeys)
            {
                var currHeaders = headersData.GetValues(headerKey);
                if (currHeaders != null)
                {
                    for (int i = 0; i < currHeaders.Length; i++)
                    {
                        var item = currHeaders[i];
                        headerData.Append("--" + boundary + "\r\n");
                        headerData.Append("Content-Disposition: form-data; " + "name=\"" + headerKey + "\";\r\n\r\n" + item + "\r\n");
                    }
                }
            }

            // The file part comes after all the policy fields, and its raw bytes follow this
            // header directly in PerformUpload.
            if (_session.ContentStream != null)
            {

                headerData.Append("--" + boundary + "\r\n");
                headerData.AppendFormat("Content-Disposition: form-data; name=\"file\"; {0}\r\n",
                                                    string.Format(CultureInfo.InvariantCulture, "filename=\"{0}\";", _session.FileName));
                headerData.AppendFormat("Content-Type: {0}\r\n\r\n", "application/octet-stream");
            }

            var retVal = headerData.ToString();
            // UTF-8 keeps non-ASCII file names intact, and the byte count, not the character
            // count, goes into ContentLength.
            return Encoding.UTF8.GetBytes(retVal);
        }

        /// <summary>
        /// Create request footer
        /// </summary>
        private byte[] CreateFooter(string boundary)
        {
            // Closes the body with the final boundary; the leading CRLF ends the file content.
            return Encoding.ASCII.GetBytes("\r\n--" + boundary + "--\r\n");
        }

        /// <summary>
        /// Creates boundary string using given time
        /// </summary>
        /// <param name="time">Time to include in boundary string</param>
        private string CreateBoundary(DateTime time)
        {
            // Ten dashes followed by the ticks in hex; ticks of 255 would give "----------ff".
            return "----------" + time.Ticks.ToString("x", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Gets content length
        /// </summary>
        private long GetContentLength(byte[] header, Stream contentStream, byte[] footer)
        {
            var headerLength = header.Length;
            var bodyLength = contentStream.Length;
            var footerLength = footer.Length;
            // For example, a 300-byte header, a 1,000,000-byte file and a 50-byte footer give
            // 1,000,350.
            var contentLength = headerLength + bodyLength + footerLength;

            return contentLength;
        }

        /// <summary>
        /// Report upload progress with last transmited bufer data
        /// </summary>
        /// <param name="cycles">Number of cycles</param>
        /// <param name="readedBytes">Readed bytes</param>
        /// <param name="contentLength">Total content length</param>
        private void ReportProgress(int cycles, int readedBytes, long contentLength)
        {
            // Multiplies the last chunk size by the count of earlier chunks, then caps at 100 and
            // floors. For a 40960-byte file read in 4096-byte chunks, the third chunk (cycles 2)
            // reports 4096*2/40960*100 = 20 percent.
            int currentProgress = (int)Math.Floor(Math.Min(100, (double)readedBytes * cycles / contentLength * 100));
            ReportProgress(currentProgress);
        }

        /// <summary>
        /// Report upload progress for session stream
        /// </summary>
        /// <param name="progress">Progress in percentages</param>
        private void ReportProgress(int progress)
        {
            _session.ReportProgress(progress);
        }

        #region IDisposable Support
        /// <summary>
        /// Disposing only closes the session's content stream, and disposedValue makes repeat calls
        /// do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    if (_session.ContentStream != null)
                    {
                        _session.ContentStream.Dispose();
                    }
                }
                disposedValue = true;
            }
        }
        public void Dispose()
        {
            Dispose(true);
        }

        #endregion
    }
}
