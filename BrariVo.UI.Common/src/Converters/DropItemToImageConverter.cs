/*
 * Picks an image source for a DropItem. With no thumbnail URL it returns a built-in pack icon: a
 * link icon for bookmarks, or an icon chosen from the file extension through four lookup arrays.
 * With a thumbnail URL it prefers the local thumbnail file when that file exists and can be opened
 * exclusively. Otherwise it falls back to the URL string itself. When the local file is missing,
 * it also starts a background download through the IFileDownloader resolved from the service
 * locator.
 */
namespace BrariVo.UI.Common.Converters
{
	using System;
	using System.Globalization;
	using System.IO;
	using System.Linq;
	using System.Windows.Data;
	using System.Windows.Media.Imaging;
	using BrariVo.Common.Data;
	using BrariVo.Common.Model;
	using ZalbeVo;
	using CommonServiceLocator;
	using System.Diagnostics;
	using IO = System.IO;
	using IW = System.Windows;
	using Media = System.Windows.Media;


	public class DropItemToImageConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter,	System.Globalization.CultureInfo culture)
		{
			var item = value as DropItem;
			// A null value, a value that is not a DropItem, or an item without Data all end at the
			// generic ico_other.png.
			if (item?.Data != null)
			{
				if (string.IsNullOrWhiteSpace(item.Data.ThumbnailUrl))
				{
					if (item.Data.ItemType != BrariVoItemType.Bookmark)
					{
						var fullPath = string.Empty;
						if (string.IsNullOrWhiteSpace(item.Data.DownloadUrl))
						{
							fullPath = item.Data.Name;
						}
						else
						{
							// The last path segment stands in for the file name, e.g.
							// ".../files/Report.ZIP" gives "Report.ZIP", which GetIconName maps to
							// ico_archive.png.
							fullPath = item.Data.DownloadUrl.Split('/').Last();
						}
						return this.GetResourceItem(this.GetIconName(fullPath));
					}
					return this.GetResourceItem("ico_link.png");
				}
				// With no local path to check, the remote thumbnail URL is returned as a string.
				if (string.IsNullOrEmpty(item.ThumbnailPath))
				{
					return item.Data.ThumbnailUrl;
				}
				if (File.Exists(item.ThumbnailPath))
				{
					try
					{
						// The exclusive-open probe fails while another handle, such as a download
						// still writing the file, is open, and the remote URL is shown instead.
						if (this.IsFileAvailable(new FileInfo(item.ThumbnailPath)))
						{
							// OnLoad decodes the whole file now and releases it, and
							// IgnoreImageCache makes a rewritten thumbnail be read again rather
							// than taken from the image cache.
							return BitmapFrame.Create(new Uri(item.ThumbnailPath), BitmapCreateOptions.IgnoreImageCache,BitmapCacheOption.OnLoad);
						}
						else
						{
							return item.Data.ThumbnailUrl;
						}
					}
					catch
					{
						return item.Data.ThumbnailUrl;
					}
				}
				else
				{
					// Fire-and-forget: Convert does not wait, so this conversion still returns the
					// URL, and each conversion made while the file is absent starts another
					// download.
					this.DownloadThumbAsync(item);
					return item.Data.ThumbnailUrl;
				}
			}
			return this.GetResourceItem("ico_other.png");
		}

		/// <summary>
		/// async void, so every exception from the background download is caught and written to
		/// Trace here rather than leaving the method.
		/// </summary>
		private async void DownloadThumbAsync(DropItem item)
		{
			try
			{
				// start file download async task
				await System.Threading.Tasks.Task.Run(() =>
				{
					ServiceLocator.Current.GetInstance<IFileDownloader>().DownloadThumbnail(item);
				});
			}
			catch (Exception ex)
			{
				Trace.WriteLine($"ERROR downloading Thumbnail {ex}");
			}
		}

		/// <summary>
		/// Returns false only for IOException; other exceptions, such as an access error, propagate
		/// to Convert's catch.
		/// </summary>
		private bool IsFileAvailable(FileInfo file)
		{
			FileStream stream = null;
			try
			{
				stream = file.Open(FileMode.Open, FileAccess.Read, FileShare.None);
			}
			catch (IOException) { return false; } // -> unavailable file
			finally
			{
				if (stream != null) stream.Close();
			}
			return true;
		}

		private string GetResourceItem(string fileName)
		{
			return "pack://application:,,,/BrariVo.UI;component/Resources/" + fileName;
		}


		/// <summary>
		/// The extension is lowercased without its dot, e.g. "Clip.MP4" gives "mp4" and
		/// ico_movie.png; the arrays are tried in the order archives, videos, audios, texts, and an
		/// empty or unlisted extension gives ico_other.png.
		/// </summary>
		private string GetIconName(string fileName)
		{
			var extension = Path.GetExtension(fileName).Replace(".", "").ToLowerInvariant();

			if (ARCHIVES.Contains(extension))
			{
				return "ico_archive.png";
			}
			else if (VIDEOS.Contains(extension))
			{
				return "ico_movie.png";
			}
			else if (AUDIOS.Contains(extension))
			{
				return "ico_audio.png";
			}
			else if (TEXTS.Contains(extension))
			{
				return "ico_txt.png";
			}

			return "ico_other.png";
		}

		private static FileIconHelper help = new FileIconHelper();


		/// <summary>
		/// Entries are lowercase and dotless to match the form GetIconName produces.
		/// </summary>
		private static readonly string[] ARCHIVES = new string[] { "gtar", "gz", "rar", "sit", "msi", "exe", "tar", "zip" };

		private static readonly string[] AUDIOS = new string[] {
		  "aif",
		  "aifc",
		  "aiff",
		  "amr",
		  "anx",
		  "au",
		  "awb",
		  "axa",
		  "ecelp4800",
		  "ecelp7470",
		  "ecelp9600",
		  "eol",
		  "evc",
		  "flac",
		  "kar",
		  "l16",
		  "lvp",
		  "m4a",
		  "mid",
		  "midi",
		  "mp2",
		  "mp3",
		  "mpga",
		  "mxmf",
		  "oga",
		  "ogg",
		  "ogx",
		  "plj",
		  "qcp",
		  "ra",
		  "ram",
		  "rm",
		  "rpm",
		  "s1m",
		  "smp",
		  "smp3",
		  "smv",
		  "snd",
		  "spx",
		  "vbk",
		  "wav" };

		private static readonly string[] VIDEOS =  new string[] {
		  "3g2",
		  "3gp",
		  "3gpp",
		  "asf",
		  "asx",
		  "avi",
		  "axv",
		  "dl",
		  "fli",
		  "flv",
		  "gl",
		  "m4u",
		  "m4v",
		  "mj2",
		  "mjp2",
		  "mov",
		  "movie",
		  "mp3g",
		  "mp4",
		  "mpe",
		  "mpg",
		  "mxu",
		  "nim",
		  "ogv",
		  "qt",
		  "s11",
		  "s14",
		  "s1q",
		  "smo",
		  "smov",
		  "smpg",
		  "ssw",
		  "sswf",
		  "viv",
		  "vivo",
		  "wmv" };

		private static readonly string[] TEXTS = new string[] {
		  "atom",
		  "c",
		  "cs",
		  "cc",
		  "cpp",
		  "css",
		  "csv",
		  "dtd",
		  "doc",
		  "docx",
		  "h",
		  "hh",
		  "hpp",
		  "htc",
		  "htm",
		  "html",
		  "js",
		  "jse",
		  "json",
		  "kml",
		  "markdown",
		  "md",
		  "mdown",
		  "php",
		  "pht",
		  "phtml",
		  "pl",
		  "pm",
		  "py",
		  "rb",
		  "rhtml",
		  "rst",
		  "sgm",
		  "sgml",
		  "sh",
		  "shtml",
		  "t",
		  "tcl",
		  "tsv",
		  "txt",
		  "vbs",
		  "wml",
		  "xhtml",
		  "xls",
		  "xlsx",
		  "xlt",
		  "xml",
		  "xsl",
		  "xslt",
		  "xul",
		  "yaml",
		  "yml"  };


		/// <summary>
		/// One-way only; a two-way binding that writes back would throw.
		/// </summary>
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}

}
