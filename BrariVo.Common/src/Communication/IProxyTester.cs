/*
 * Tests a proxy configuration asynchronously and reports the result as a boolean.
 */
using BrariVo.Data.Core;
using System.Threading.Tasks;

namespace BrariVo.Common.Communication
{
	public interface IProxyTester
	{
		Task<bool> Test(IProxyConfig config);
	}
}
