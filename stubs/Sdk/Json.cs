// Stand-in for the SDK's JSON reader: JSON.Parse gives a JSONNode tree, parsed by LitJson.
using LitJson;

namespace HIAR.SDK
{
    public static class JSON
    {
        public static JSONNode Parse(string json)
        {
            return new JSONNode(JsonMapper.ToObject(json));
        }
    }

    public class JSONNode
    {
        readonly JsonData data;

        internal JSONNode(JsonData data) { this.data = data; }

        /// <summary>A child of an object node; a missing key throws KeyNotFoundException.</summary>
        public JSONNode this[string key] { get { return new JSONNode(data[key]); } }

        /// <summary>A string node gives its value, a null node "null", any other node its JSON text.</summary>
        public override string ToString()
        {
            return data == null ? "null" : data.IsString ? (string)data : data.ToJson();
        }
    }
}
