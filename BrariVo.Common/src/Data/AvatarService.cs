namespace BrariVo.Common.Data
{
	/// <summary>
	/// Gravatar image address: the MD5 of the trimmed, lower-cased email.
	/// </summary>
	public class AvatarService : IAvatarService
	{
		private IMD5HashCalculator _md5;

		public AvatarService(IMD5HashCalculator md5)
		{
			_md5 = md5;
		}

		public string GetAvatarUrl(string email)
		{
			return "https://www.gravatar.com/avatar/" + _md5.Calculate(email.Trim().ToLowerInvariant());
		}
	}
}
