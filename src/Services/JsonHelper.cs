using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CydeTra.Services
{
    public static class JsonHelper
    {
        /// <summary>
        /// True, with the object, only when the text is a JSON object.
        /// </summary>
        public static bool IsValidJson(string json, out JObject jsonObject)
        {
            jsonObject = null;
            try
            {
                jsonObject = JToken.Parse(json) as JObject;
            }
            catch (JsonException)
            {
            }
            return jsonObject != null;
        }
    }
}
