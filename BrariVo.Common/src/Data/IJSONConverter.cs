/*
 * Serializes objects to JSON and back, with async and sync deserialization.
 */
using System.Threading.Tasks;

namespace BrariVo.Common.Data
{
	public interface IJSONConverter
	{
		Task<string> FromAsync(object obj);

		Task<T> ToAsync<T>(string json);

		T To<T>(string json);
	}
}
