using System.Security.Cryptography;
using System.Text;

namespace BrariVo.Common.Data
{
	public class MD5HashCalculator : IMD5HashCalculator
	{
		/// <summary>
		/// Lower-case hex of the MD5 of the UTF-8 bytes.
		/// </summary>
		public string Calculate(string input)
		{
			using (var md5 = MD5.Create())
			{
				var hash = md5.ComputeHash(Encoding.UTF8.GetBytes(input));
				var sb = new StringBuilder(hash.Length * 2);
				foreach (var b in hash)
					sb.Append(b.ToString("x2"));
				return sb.ToString();
			}
		}
	}
}
