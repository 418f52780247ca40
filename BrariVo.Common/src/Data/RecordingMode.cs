/*
 * Recording mode flags; bit 0 is unused, and Video combines VideoHd and VideoGif.
 */
using System;

namespace BrariVo.Common.Data
{
	[Flags]
	public enum RecordingMode
	{
		None = 0,

		VideoHd = 1 << 1,

		VideoGif = 1 << 2,

		Screenshot = 1 << 3,

		Video = VideoHd | VideoGif,
		Gif = VideoGif,
		FullScreen = 1 << 4
	}
}
