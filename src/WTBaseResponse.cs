using Newtonsoft.Json;
using System.Collections.Generic;

namespace Updater
{
    /// <summary>
    /// Describes one server call; api is a path with query string, and paramDict holds body
    /// parameters.
    /// </summary>
    public class WTRequest
    {

        public string ContentType { get; set; }

        public string api { get; set; }

        public Dictionary<string, object> paramDict = new Dictionary<string, object>();

        public void addParam(string key, object value)
        {
            // Dictionary.Add throws on a duplicate key, so each parameter may be added only once.
            paramDict.Add(key, value);
        }

    }

    public class WTResponsePreCheck
    {
        public string errorCode { get; set; }
        public string errorMsg { get; set; }
    }

    public class WTResponse<T>
    {
        public bool isSuccess { get; set; }

        public string errorCode { get; set; }

        public string errorMsg { get; set; }

        /// <summary>
        /// Lets the JSON carry a null result, or none at all as an error reply does, without failing deserialization.
        /// </summary>
        [JsonProperty(Required = Required.Default)]
        public T result { get; set; }

        public string msg { get; set; }

    }
}
