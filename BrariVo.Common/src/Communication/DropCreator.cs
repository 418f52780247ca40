/*
 * Turns files, folders, text, images, streams and clipboard content into uploaded drops. Each kind
 * of input is first made into a file on disk: several paths or a folder are zipped into the drop
 * temp cache, text and streams are written out, and images are saved as PNG with retries. The file
 * then goes to UploadFile with a progress ID. That method registers an in-progress entry in the
 * data source, uploads a new file or replaces an existing item through FileUploaderService, starts
 * a creation or update check, and turns failures into notifications. It removes the in-progress
 * entry whether or not the upload succeeds. On failure it returns the in-progress item, and the
 * image and clipboard paths treat a Data.Id of 0 as that failure.
 */
using ZalbeVo;
using System;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using System.IO;
using System.Windows;
using BrariVo.Common.Environment;
using BrariVo.Data.Exceptions;
using BrariVo.Common.Model;
using BrariVo.Data.Model;
using Uploadinator;
using System.IO.Compression;
using System.Drawing.Imaging;
using System.Diagnostics;
using BrariVo.Common.UserInterface;
using BrariVo.Data.Services;
using BrariVo.Common.Data;
using System.Net.Sockets;
using BrariVo.Data.Uploading;
using CommonServiceLocator;
using MoreZipFileExtensions;
using System.Text.RegularExpressions;

namespace BrariVo.Common.Communication
{
    public class DropCreator : IDropCreator
    {
        private IDataSource _dataSource;
        private INotificationService _notification;
        private IStorageManager _storageManager;
        private IDropCacheStorageManager _cacheManager;
        private FileUploaderService _fileUploader;
        private IBookmarkService _bookmarkService;
        private IClipboard _clipboard;
        private ILogger _logger;

        public DropCreator(ILogger logger, IDataSource dataSource, INotificationService notifiCationService, IStorageManager storageManager, FileUploaderService fileUploader, IBookmarkService bookmarkService, IClipboard clipboard, IDropCacheStorageManager cacheManager)
        {
            _logger = logger;
            _fileUploader = fileUploader;
            _dataSource = dataSource;
            _notification = notifiCationService;
            _storageManager = storageManager;
            _bookmarkService = bookmarkService;
            _clipboard = clipboard;
            _cacheManager = cacheManager;
        }

        /// <summary>
        /// Creates a placeholder with a fresh GUID as its Href and its own cancellation source,
        /// without adding it to the data source. Passing that Href to UploadFile as progresFileId
        /// gives the upload entry the same Href and takes the UpdateItem path instead of adding a
        /// second entry.
        /// </summary>
        public Task<DropItemInProgress> ProcessFile(string caption)
        {
            var item = new DropItemInProgress(new BrariVoItem { CreatedAt = DateTime.Now, Href = Guid.NewGuid().ToString(), Name = caption });
            item.CancelToken = new CancellationTokenSource();
            return Task.FromResult(item);
        }

        public async Task<DropItem> UploadFile(string progresFileId, string filePath, string customFileName, UploadSource uploadSource, BrariVoItem toReplace = null)
        {

            var session = _fileUploader.CreateSession(filePath, uploadSource);
            // The name is chosen in this order: the replaced item's FileName, then a non-blank
            // customFileName, then the session's own FileName. For example, a customFileName of "
            // " with nothing to replace keeps the session's name.
            session.FileName = string.IsNullOrWhiteSpace(customFileName) ? session.FileName : customFileName;
            if (toReplace != null)
            {
                session.FileName = toReplace.FileName;
            }
            var clAppItem = new BrariVoItem
            {
                Name = session.FileName,
                CreatedAt = DateTime.Now,
                Href = string.IsNullOrEmpty(progresFileId) ? Guid.NewGuid().ToString() : progresFileId
            };

            DropItemInProgress inProgressItem = new DropItemInProgress(filePath, session.CancelToken, session.Progress)
            {
                Data = clAppItem
            };


            // A null or empty progress ID adds a new entry with a new GUID Href. Otherwise the
            // existing entry is updated, using that ID as its Href.
            if (string.IsNullOrEmpty(progresFileId))
            {
                _dataSource.AddItem(inProgressItem);
            }
            else
            {
                _dataSource.UpdateItem(inProgressItem);
            }

            try
            {
                _notification.Uploading();
                BrariVoItem response = null;

                if (toReplace == null)
                {
                    response = await _fileUploader.Upload(session);
                }
                else
                {
                    response = await _fileUploader.Replace(session, toReplace);
                }
                _notification.NothingToDo();

                if (toReplace == null)
                {
                    // Only new items start the creation check; a replacement keeps its existing
                    // entry, which the update check below refreshes.
                    _dataSource.StartDropCreationCheck(response);
                }
                else
                    _dataSource.StartDropUpdateCheck(response);

                // A successful upload returns a DropItem built from the server response, not the
                // in-progress item.
                return new DropItem(response);
            }
            catch (BrariVo.Data.Uploading.UploadLimitException ule)
            {
                _notification.ShowError(ule);
            }
            catch (UploadExceptionBase ex)
            {
                _logger.Error(ex, false);
                _notification.ShowConnectionError();
            }
            catch (OperationCanceledException)
            {

            }
            catch (BrariVoBadRequestException ex)
            {
                _logger.Error(ex, false);
                _notification.ShowError("Error", "An error occurred while trying to upload item. Please try again.");
            }
            catch (BrariVoInvalidDataException ex)
            {
                _logger.Error(ex, false);
                _notification.ShowError("Error", "An error occurred while trying to upload item. Please try again.");
            }
            catch (BrariVoAccessDeniedException ex)
            {
                _logger.Error(ex, false);
                _notification.ShowError("Error", "An error occurred while trying to upload item. Please try again.");
            }
            catch (BrariVoOutdatedAppVersionException ex)
            {
                _notification.ShowError("Error", ex.Message);
                await ServiceLocator.Current.GetInstance<ISessionManager>().CloseSession();
            }
            catch (BrariVoNotFoundException ex)
            {
                _logger.Error(ex, false);
                _notification.ShowError("Error", "An error occurred while trying to upload item. Please try again.");
            }
            catch (BrariVoConnectionException)
            {
                _notification.ShowError("Error", "Please check your internet connection.");
            }
            catch (SocketException ex)
            {
                _notification.ShowError(ex);
            }

            catch (Exception ex)
            {
                _logger.Error(new BrariVoFileUploadException("Unable to upload item.", ex), true);
                _notification.ShowError(ex);
            }
            finally
            {
                // The finally block runs on success, failure and cancellation alike, so the
                // in-progress entry never outlives the upload. A cancelled upload shows no
                // notification.
                _dataSource.Remove(inProgressItem);
            }

            // This is reached only after a caught failure or a cancellation. The item still
            // carries the local BrariVoItem, whose Id is never assigned here, and that is how
            // UploadImage and UploadClipboardContent detect the failure.
            return inProgressItem;
        }

        public Task<DropItem> UploadFile(string filePath, string customFileName, UploadSource uploadSource, BrariVoItem toReplace = null, bool copytoTempCache = false)
        {
            // Passes a null progress ID, so a new in-progress entry is added rather than an
            // existing one updated.
            return UploadFile(null, filePath, customFileName, uploadSource, toReplace);
        }

        public async Task<DropItem> UploadFiles(string[] filePaths, UploadSource uploadSource, BrariVoItem toReplace = null)
        {
            // The archive gets a date-marked "Files" name and is written into the drop temp cache.
            // The same name becomes the uploaded file name.
            var zipFileName = new FileNameGenerator().GetFileNameWithDateMark("Files", "zip");
            var outputPath = _cacheManager.GetDropTempCachePath(zipFileName);

            var zipTask = Task.Factory.StartNew(() =>
            {
                using (FileStream outputFilestream = new FileStream(outputPath, FileMode.Create))
                using (ZipArchive archive = new ZipArchive(outputFilestream, ZipArchiveMode.Create))
                {
                    foreach (var path in filePaths)
                    {
                        // Each input becomes a top-level entry named after its last path
                        // component. Folders go in through CreateEntryFromFolder and files through
                        // CreateEntryFromFile.
                        if (Directory.Exists(path))
                            archive.CreateEntryFromFolder(path, Path.GetFileName(path));
                        else
                            archive.CreateEntryFromFile(path, Path.GetFileName(path));
                    }
                }
            });

            try
            {
                // Zipping runs on a pool task, but Wait blocks the calling thread until it ends. A
                // failure arrives wrapped in an AggregateException, is logged and rethrown, so
                // nothing is uploaded.
                zipTask.Wait();
            }
            catch (Exception ex)
            {
                _logger.Error(ex, true);
                throw;
            }

            return await UploadFile(outputPath, zipFileName, uploadSource, toReplace, copytoTempCache: false);
        }

        public async Task<DropItem> UploadText(string text, string fileName, BrariVoItem toReplace = null)
        {
            // Falls back to the overload that supplies a time-stamped name, so this won't loop
            // while AppendTimeToName returns a non-blank name. The fallback passes toReplace on.
            if (string.IsNullOrWhiteSpace(fileName))
                return await UploadText(text, toReplace: toReplace);

            // The file goes into the drop temp cache as fileName plus ".txt", replacing any file
            // already there. The text is written with StreamWriter's default UTF-8 encoding.
            string outputPath = _cacheManager.GetDropTempCachePath(fileName + ".txt");

            using (StreamWriter sw = new StreamWriter(outputPath))
            {
                sw.Write(text);
            }

            // fileName, without the ".txt" suffix, is passed as the custom name for the upload.
            return await UploadFile(null, outputPath, fileName, UploadSource.Text, toReplace);
        }

        public Task<DropItem> UploadText(string text, BrariVoItem toReplace = null)
        {
            // The name is AppendTimeToName applied to "Text.txt", passed unchanged to the overload
            // above.
            return UploadText(text, PluginResult.AppendTimeToName("Text.txt"), toReplace);
        }

        public async Task<DropItem> UploadImage(Image image, UploadSource uploadSource, DropItem toReplace = null, string name = null)
        {
            // A null or empty name gets a time-stamped default. The PNG goes to a GUID-named temp
            // file, so two uploads never share a temp path.
            var fileName = string.IsNullOrEmpty(name) ? PluginResult.AppendTimeToName("Image.png") : name;
            string path = Path.Combine(PluginResult.TempPath, Guid.NewGuid() + ".png");

            int attempts = 0;
            bool success = false;

            // The save is tried up to five times. After failures 1 to 4 it waits 300 + attempts ×
            // 100 ms, that is 400, 500, 600 and 700 ms; the fifth failure is logged and reported
            // to the user.
            while (!success && attempts < 5)
            {
                try
                {
                    image.Save(path, ImageFormat.Png);

                    success = true;
                }
                catch (Exception ex)
                {
                    if (++attempts < 5)
                    {
                        await Task.Delay(300 + attempts * 100);
                    }
                    else
                    {
                        _logger.Error(new Exception("Image exception", ex), true);
                        _notification.ShowError("Error", "A problem occurred while proccessing image.");
                    }
                }
            }

            // When no save succeeded, the image is still disposed here and null is returned, so
            // nothing is uploaded.
            if (!success)
            {
                image.Dispose();
                return null;
            }

            // For a replacement whose cached copy exists, the new PNG takes the cached file's
            // place and is uploaded from there. If the delete or move throws, path keeps pointing
            // at the temp file, and that file is uploaded instead.
            if (toReplace != null)
            {
                if (File.Exists(toReplace.CachePath))
                {
                    try
                    {
                        File.Delete(toReplace.CachePath);
                        File.Move(path, toReplace.CachePath);
                        path = toReplace.CachePath;
                    }

                    catch (Exception ex)
                    {
                        _logger.Error(new Exception("Image to replace exception", ex), false);
                    }
                }
            }
            else
            {
                // A new image also gets a copy in the drop temp cache under its display name. This
                // is tried three times, 500 ms apart, and a final failure is only logged because
                // the upload uses the temp file regardless.
                attempts = 0;
                success = false;
                while (!success && attempts < 3)
                {
                    try
                    {
                        image.Save(_cacheManager.GetDropTempCachePath(fileName), ImageFormat.Png);

                        success = true;
                    }
                    catch (Exception ex)
                    {
                        if (++attempts < 3)
                        {
                            await Task.Delay(500);
                        }
                        else
                        {
                            _logger.Error(new Exception("Image to cache exception", ex), false);
                        }
                    }
                }
            }

            // The image is disposed before the upload starts, so callers must not use it after
            // this call.
            if (image != null)
                image.Dispose();


            // toReplace?.Data hands the underlying BrariVoItem to UploadFile, so its FileName
            // takes precedence over fileName.
            var item = await UploadFile(path, fileName, uploadSource, toReplace?.Data, copytoTempCache: false);
            // A failed upload keeps the image: it is moved to Documents\BrariVo\Failed Uploads, and
            // that folder is opened.
            if (item == null || item.Data.Id == 0)
            {
                try
                {
                    await Task.Delay(500);
                    string documentsPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
                    string cloudPath = Path.Combine(documentsPath, "BrariVo", "Failed Uploads");
                    if (!Directory.Exists(cloudPath))
                    {
                        Directory.CreateDirectory(cloudPath);
                    }

                    await _storageManager.MoveFile(path, cloudPath, 10000);
                    Process.Start(cloudPath);
                }
                catch (Exception ex)
                {
                    _logger.Error(new Exception("Image to failed exception", ex), false);
                }
            }
            else if (toReplace == null)
            {
                // Only a new image that uploaded successfully has its temp PNG deleted. A
                // replacement's file is left where it is.
                _storageManager.DeleteFile(path);
            }

            return item;
        }

        public Task<DropItem> UploadStream(Stream stream, string filename, UploadSource uploadSource, BrariVoItem toReplace = null)
        {
            // Every invalid file-name and path character is stripped from the name; for example,
            // "a:b?.txt" becomes "ab.txt". The file is created in the plugin temp folder,
            // replacing any file of that name.
            var invalidFileChars = new string(Path.GetInvalidFileNameChars());
            var invalidPathChars = new string(Path.GetInvalidPathChars());
            var invalidRegStr = string.Format(@"[{0}]", Regex.Escape(invalidFileChars + invalidPathChars));
            var sanitisedName = new Regex(invalidRegStr).Replace(filename, "");
            var path = Path.Combine(PluginResult.TempPath, sanitisedName);
            using (var fileStream = File.Create(path))
            {
                // The stream is copied from its current position to its end and is left open for
                // the caller.
                CopyStream(stream, fileStream);
            }
            // A null custom name leaves the session's own FileName in use.
            return UploadFile(path, null, uploadSource, toReplace);
        }

        private static string TempTimeAppendedPath(string name)
        {
            return Path.Combine(PluginResult.TempPath, PluginResult.AppendTimeToName(name));
        }

        public async Task<DropItem> UploadClipboardContent()
        {
            await Task.Delay(500);

            DropItem result = null;
            bool bookmark = false;
            try
            {
                var data = await _clipboard.GetDataObject();
                if (data == null)
                {
                    return null;
                }

                // Formats are checked in a fixed order: bitmap, then text, then file drop. Content
                // that offers several formats is uploaded as the first one found.
                if (data.GetDataPresent(System.Windows.DataFormats.Bitmap))
                {
                    Image image = await _clipboard.GetImage();
                    result = await UploadImage(image, UploadSource.Clipboard);
                }
                else if (data.GetDataPresent(System.Windows.DataFormats.Text))
                {
                    string fullText = (string)data.GetData(System.Windows.DataFormats.Text, true);

                    // Text that parses as an absolute, well-formed URI becomes a bookmark instead
                    // of a text upload. The bookmark flag then suppresses the error shown in
                    // finally.
                    if (IsValidUrl(fullText))
                    {
                        await _bookmarkService.AddBookmark(fullText);
                        bookmark = true;
                    }
                    else
                    {
                        result = await UploadText(fullText);
                    }
                }
                else if (data.GetDataPresent(System.Windows.DataFormats.FileDrop))
                {
                    var fileDrop = (string[])data.GetData(System.Windows.DataFormats.FileDrop, true);
                    // A single folder is zipped the same way as several paths. Only a single plain
                    // file is uploaded as it is.
                    if (fileDrop.Length == 1)
                    {
                        if (Directory.Exists(fileDrop[0]) == true)
                        {
                            result = await UploadFiles(fileDrop, UploadSource.Clipboard);
                        }
                        else
                        {
                            result = await UploadFile(fileDrop[0], null, UploadSource.Clipboard);
                        }
                    }
                    else
                    {
                        result = await UploadFiles(fileDrop, UploadSource.Clipboard);
                    }
                }
            }
            catch (BrariVoBadRequestException ex)
            {
                _logger.Error(ex, false);
            }
            catch (BrariVoInvalidDataException ex)
            {
                _logger.Error(ex, false);
            }
            catch (BrariVoOutdatedAppVersionException ex)
            {
                _notification.ShowError("Error", ex.Message);
                await ServiceLocator.Current.GetInstance<ISessionManager>().CloseSession();
            }
            catch (BrariVoAccessDeniedException ex)
            {
                _logger.Error(ex, false);
            }
            catch (BrariVoNotFoundException ex)
            {
                _logger.Error(ex, false);
            }
            catch (BrariVoConnectionException)
            {
            }
            catch (SocketException ex)
            {
                _notification.ShowError(ex);
            }

            catch (Exception ex)
            {
                _logger.Error(new BrariVoClipboardException("Unable to upload clipboard", ex), true);
            }
            finally
            {
                // The finally block runs on every exit, including the early return for null
                // clipboard data and content in none of the three formats, so those cases show
                // this error too. Apart from an upload with a server Id, only a completed bookmark
                // avoids it.
                if (result == null || result.Data.Id == 0)
                {
                    if (!bookmark)
                    {
                        _notification.ShowError("Error occurred", "There was a problem while trying to upload clipboard content");
                    }
                }
            }

            return result;
        }

        private void CopyStream(Stream input, Stream output)
        {
            // Copies in 8 KB chunks until Read returns 0, which marks the end of the stream.
            byte[] buffer = new byte[8 * 1024];
            int len;
            while ((len = input.Read(buffer, 0, buffer.Length)) > 0)
            {
                output.Write(buffer, 0, len);
            }
        }

        public void CancelProcessFile(DropItemInProgress item)
        {
            _dataSource.Remove(item);
        }

        public Task AddBookmark(string url)
        {
            return _bookmarkService.AddBookmark(url);
        }

        private bool IsValidUrl(string url)
        {
            if (url == null)
                return false;
            try
            {
                // new Uri throws for relative strings and the catch turns that into false, so only
                // absolute URIs pass. IsWellFormedUriString then rejects those containing
                // unescaped characters such as spaces. For example, a plain sentence gives false,
                // while a complete https address gives true.
                var uri = new Uri(url);
                return Uri.IsWellFormedUriString(url, System.UriKind.RelativeOrAbsolute);
            }
            catch
            {
                return false;
            }
        }
    }
}
