namespace BrariVo.Common.App
{
	/// <summary>
	/// Marker for CommonServices; it declares no members.
	/// </summary>
	public interface ICommonServices
	{
	}
}
