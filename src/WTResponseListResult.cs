//结果是返回数组类型
using Newtonsoft.Json;

namespace Updater
{
    /// <summary>
    /// Reply whose payload is a list. The JSON may carry it under either list or result, so both
    /// properties are mapped.
    /// </summary>
    public class WTResponseListResult<T>
    {
        [JsonProperty]
        public bool isSuccess { get; set; }
        
        [JsonProperty]
        public string errorCode { get; set; }
        
        [JsonProperty]
        public string errorMsg { get; set; }

        [JsonProperty]
        public System.Collections.Generic.List<T> list { get; set; }

        [JsonProperty]
        public System.Collections.Generic.List<T> result { get; set; }
        
    }
}
