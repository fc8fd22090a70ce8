/*
 * Defines the JSON shape of a version-check reply: a status code and message wrapping a
 * VersionInfo, which the setup pages pass along to drive installation.
 */
using Newtonsoft.Json;

namespace Updater
{
    public class AppVersionResult
    {
        public int code { get; set; }
        public string msg { get; set; }
        /// <summary>
        /// Maps the JSON key "object" onto versionInfo; without this attribute that payload would
        /// not bind to this property.
        /// </summary>
        [JsonProperty("object")]
        public VersionInfo versionInfo { get; set; }
    }

    public class VersionInfo
    {
        public string appName { get; set; }
        public string appAnnotation { get; set; }
        public string latestVersion { get; set; }
        public string minVersion { get; set; }
        public string versionUrl { get; set; }
        public string content { get; set; }
        public long updateDate { get; set; }

    }
}
