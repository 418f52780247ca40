using System.Collections.Generic;

namespace BrariVo.Common.Data
{
	/// <summary>
	/// Named string properties sent with a tracking event.
	/// </summary>
	public class PropList : Dictionary<string, string>
	{
		/// <summary>
		/// Adds each pair; a key already present takes the new value.
		/// </summary>
		public void AddRange(IEnumerable<KeyValuePair<string, string>> items)
		{
			foreach (var item in items)
				this[item.Key] = item.Value;
		}
	}
}
