/*
 * An empty implementation of ICommonServices with only a no-argument constructor.
 */
namespace BrariVo.Common.App
{
	public class CommonServices : ICommonServices
	{
		public CommonServices()
		{

		}
	}
}
