/*
 * Two qualities, with medium aliasing Gif and high aliasing HD.
 */
namespace BrariVo.Common
{
	public enum VideoQuality
	{
		Gif,

		HD,
		medium = Gif,
		high = HD
	}
}
