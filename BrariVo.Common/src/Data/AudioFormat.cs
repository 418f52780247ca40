/*
 * Audio encodings; AAC and MP3 are aliases equal to aac and mp3.
 */
namespace BrariVo.Common.Data
{
	public enum AudioFormat
	{
		aac = 1,
		mp3 = 2,
		AAC = aac,
		MP3 = mp3
	}
}
