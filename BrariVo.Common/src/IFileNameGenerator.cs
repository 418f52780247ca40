/*
 * Builds names for recordings, screenshots and temporary files.
 */
namespace BrariVo.Common
{
	public interface IFileNameGenerator
	{
		string GetRecordingName(string fileName, string extension);

		string GetScreenshotName();

		string GetTemporatyFileName();
	}
}
