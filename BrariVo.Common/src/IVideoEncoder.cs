/*
 * Initialize takes a size; frames come as images or raw bytes, and WaitToEndAsync yields a string.
 */
using System;
using System.Drawing;
using System.Threading.Tasks;

namespace BrariVo.Common
{
	public interface IVideoEncoder : IDisposable
	{
		Size OutputSize { get; }

		Task Save(Image image);

		Task Save(byte[] frame);

		Task<string> WaitToEndAsync();

		void Initialize(Size size);
	}
}
