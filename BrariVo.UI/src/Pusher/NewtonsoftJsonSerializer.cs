/*
 * Adapts Json.NET to the PurePusher serializer interface. Deserialize takes a JSON string, while
 * Serialize returns the JSON text encoded as ASCII bytes.
 */
using Newtonsoft.Json;
using PurePusher.Interfaces;
using System.Text;

namespace BrariVo.UI.Pusher
{
    public class NewtonsoftJsonSerializer : ISerializer
    {
        public T Deserialize<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(value: json);
        }

        public byte[] Serialize(object obj)
        {
            string json = JsonConvert.SerializeObject(value: obj);
            return Encoding.ASCII.GetBytes(s: json);
        }
    }
}
