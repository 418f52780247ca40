/*
 * Maps an email address to an avatar image URL.
 */
namespace BrariVo.Common.Data
{
	public interface IAvatarService
	{
		string GetAvatarUrl(string email);
	}
}
