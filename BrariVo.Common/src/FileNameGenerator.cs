using System.IO;
using Uploadinator;

namespace BrariVo.Common
{
	/// <summary>
	/// File names stamped with the local date and time, e.g. "Screenshot 2024-01-05 at 3.07.09
	/// PM.png", through PluginResult.AppendTimeToName.
	/// </summary>
	public class FileNameGenerator : IFileNameGenerator
	{
		public string GetFileNameWithDateMark(string prefix, string extension)
		{
			return PluginResult.AppendTimeToName(prefix + "." + extension.TrimStart('.'));
		}

		public string GetRecordingName(string fileName, string extension)
		{
			return GetFileNameWithDateMark(fileName, extension);
		}

		public string GetScreenshotName()
		{
			return GetFileNameWithDateMark("Screenshot", "png");
		}

		public string GetTemporatyFileName()
		{
			return Path.GetRandomFileName();
		}
	}
}
