/*
 * Ensures a single running instance with a named mutex. Hold takes ownership and returns true only
 * when no mutex of that name can be opened; otherwise it returns false. The mutex sits in a static
 * field, so every instance shares it, and Release frees it before exit or restart.
 */
using System.Threading;

namespace BrariVo.Common.App
{
	public class SingleAppInstanceRanger : System.IDisposable
	{
		#region Fields

		private const string _mutexId = "{7E3014DD-55D6-4DA1-BABC-0AA4BD35EF27}";
		private static Mutex _mutex;
		#endregion Fields

		#region main methods

		public bool Hold()
		{
			try
			{
				Mutex.OpenExisting(_mutexId);
			}
			catch
			{
				_mutex = new Mutex(true, _mutexId);
				return true;
			}
			return false;
		}

		public void Release()
		{
			if (_mutex != null)
			{
				_mutex.ReleaseMutex();
				_mutex.Dispose();
			}
		}

		#endregion main methods

		#region DisposeLogic

		protected virtual void Dispose(bool disposing)
		{
			if (!disposedValue)
			{
				if (disposing)
				{
					_mutex?.Dispose();
				}

				disposedValue = true;
			}
		}

		public void Dispose()
		{
			Dispose(true);
		}
		#endregion

		private bool disposedValue = false;
	}
}
