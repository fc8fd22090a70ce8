/*
 * Deserialization target for replies carrying only a message and a boolean.
 */
using Newtonsoft.Json;

namespace Updater
{
    //当服务器返回值只有msg,result这两个字段时，便用此实体类接收
    public class WTEasyResponse
    {
        public string msg { get; set; }

        public bool result { get; set; }

    }
}
