using System;
using System.Collections.Specialized;
using System.Drawing;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using BrariVo.Common.Communication;
using BrariVo.Common.Configuration;
using BrariVo.Common.Model;
using Forms = System.Windows.Forms;

namespace BrariVo.Common.Environment
{
    /// <summary>
    /// Clipboard access, always on an STA thread as the clipboard requires. Setting returns false
    /// instead of throwing when the clipboard is held by another program.
    /// </summary>
    public class ClipboardHelper : IClipboard
    {
        private ISettingsProvider _settings;
        private ILogger _logger;

        public ClipboardHelper(ISettingsProvider settings, ILogger logger)
        {
            _settings = settings;
            _logger = logger;
        }

        /// <summary>
        /// commandMenu: the copy was asked for by a command; it is made either way.
        /// </summary>
        public Task<bool> SetClipboard(object data, bool commandMenu)
        {
            return Task.FromResult(Set(() => Forms.Clipboard.SetDataObject(data, true)));
        }

        /// <summary>
        /// Copies what the "copy when ready" setting names: the share, direct or download link, or
        /// the content of a cached image. False when the setting is off or nothing was copied.
        /// </summary>
        public async Task<bool> SetDropLink(DropItem drop)
        {
            var setting = _settings.CopyLinkToClipboardType;
            if (setting == null || !setting.IsChecked || drop?.Data == null)
                return false;

            switch (setting.Data)
            {
                case DropReadyAction.CopyDirectLink:
                    return await SetLink(drop.Data.ContentUrl);
                case DropReadyAction.CopyDownloadLink:
                    return await SetLink(drop.Data.DownloadUrl);
                case DropReadyAction.CopyContent:
                    if (File.Exists(drop.CachePath) && drop.Data.IsGif)
                        return SetClipboardFromGif(drop);
                    if (File.Exists(drop.CachePath) && drop.Data.IsImage)
                        return SetClipboardFromImagePath(drop.CachePath);
                    return await SetLink(drop.Data.Url);
                default:
                    return await SetLink(drop.Data.Url);
            }
        }

        public Task<IDataObject> GetDataObject()
        {
            return BrariVoApplication.StartSTATask(() => Clipboard.GetDataObject());
        }

        public Task<Image> GetImage()
        {
            return BrariVoApplication.StartSTATask(() => Forms.Clipboard.GetImage());
        }

        public bool SetClipboardFromImagePath(string imagePath)
        {
            using (var image = Image.FromFile(imagePath))
                return SetClipboardFromImage(image);
        }

        public bool SetClipboardFromImage(Image image)
        {
            return Set(() => Forms.Clipboard.SetImage(image));
        }

        /// <summary>
        /// The cached gif goes on as a file (which keeps the animation) and as its first frame.
        /// </summary>
        public bool SetClipboardFromGif(DropItem drop)
        {
            if (!File.Exists(drop.CachePath))
                return false;

            using (var image = Image.FromFile(drop.CachePath))
            {
                var data = new Forms.DataObject();
                data.SetFileDropList(new StringCollection { drop.CachePath });
                data.SetImage(image);
                return Set(() => Forms.Clipboard.SetDataObject(data, true));
            }
        }

        private Task<bool> SetLink(string link)
        {
            if (string.IsNullOrEmpty(link))
                return Task.FromResult(false);

            return SetClipboard(link, false);
        }

        private bool Set(Action action)
        {
            try
            {
                return BrariVoApplication.StartSTATask(() => { action(); return true; }).Result;
            }
            catch (Exception ex)
            {
                _logger.Error("Unable to set the clipboard", ex, false);
                return false;
            }
        }
    }
}
