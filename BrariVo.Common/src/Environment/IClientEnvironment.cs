/*
 * Reports details of the client machine; only the IP address and unique id are typed as strings.
 */
using System;

namespace BrariVo.Common.Environment
{
	public interface IClientEnvironment
	{
		string GetIPAddress();
		object GetTimeZone();
		object GetLocale();
		object GetOSName();
		object GetModel();
		object GetManufacturer();
		object GetOSVersion();
		string GetUniqueId();
	}
}
