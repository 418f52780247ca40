/*
 * File helpers for deleting, renaming and copying, building temporary paths and recording names,
 * and moving a file into a directory asynchronously with a timeout that defaults to 10000.
 */
using System.Threading.Tasks;

namespace BrariVo.Common.Data
{
	public interface IStorageManager
	{
		void DeleteDirectory(string path);

		void DeleteFile(string path);

		void RenameFile(string name, string newName);

		void CopyFile(string source, string destination);

		string GetTempDirectory();

		string GetTempVideoDirectory();

		string GetTempFile(string extension);

		string GetTempFile(string fileName, string extension);

		string GetRecordingName(string fileName, string extension);

		Task<bool> MoveFile(string moveFrom, string moveToDirectory, int timeout = 10000);
	}
}
