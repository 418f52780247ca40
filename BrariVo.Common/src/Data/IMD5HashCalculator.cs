/*
 * Returns a string hash of the input string.
 */
namespace BrariVo.Common.Data
{
	public interface IMD5HashCalculator
	{
		string Calculate(string input);
	}
}
