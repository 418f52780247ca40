/*
 * Audio recording lifecycle; Stop returns a string, while Cancel returns nothing.
 */
namespace BrariVo.Common
{
	public interface IAudioRecorderService : System.IDisposable
	{
		bool IsAudioAvailable { get; }

		bool IsRecording { get; }

		bool IsPaused { get; }

		void Cancel();

		void Start();

		void Pause();

		void Resume();

		string Stop();
	}
}
