/*
 * Small string helpers: a user name from an email and a day-number suffix.
 */
namespace BrariVo.Common.Data
{
	public interface IStringTools
	{
		string ExtractUserName(string email);

		string GetDaySuffix(int day);
	}
}
