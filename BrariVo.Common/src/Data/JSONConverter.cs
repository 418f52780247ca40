using System.Threading.Tasks;
using Newtonsoft.Json;

namespace BrariVo.Common.Data
{
	/// <summary>
	/// Json.NET with its default settings; the async forms run on the thread pool.
	/// </summary>
	public class JSONConverter : IJSONConverter
	{
		public Task<string> FromAsync(object obj)
		{
			return Task.Run(() => JsonConvert.SerializeObject(obj));
		}

		public Task<T> ToAsync<T>(string json)
		{
			return Task.Run(() => To<T>(json));
		}

		public T To<T>(string json)
		{
			return JsonConvert.DeserializeObject<T>(json);
		}
	}
}
