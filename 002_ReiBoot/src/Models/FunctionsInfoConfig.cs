/*
 * Newtonsoft.Json shape of a function-layout config: a version string, four lists of FunctionData
 * under the keys Main, MainLeft, MainRight and More, and a string-to-string icon map.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using ReiBoot.Enum;

namespace ReiBoot.Models
{
    internal class FunctionsInfoConfig
    {
        /// <summary>
        /// 配置版本
        /// </summary>
        public string version { get; set; }

        [JsonProperty("Main")]
        public List<FunctionData> MainFS { get; set; }

        [JsonProperty("MainLeft")]
        public List<FunctionData> MainLeftFS { get; set; }

        [JsonProperty("MainRight")]
        public List<FunctionData> MainRightFS { get; set; }

        [JsonProperty("More")]
        public List<FunctionData> MoreFS { get; set; }

        [JsonProperty("icon")]
        public Dictionary<string, string> Icons { get; set; }
    }

    public class FunctionData
    {
        /// <summary>
        /// The JSON value under Function is converted into the FunctionModel enum, so a name the
        /// enum lacks makes deserialization fail.
        /// </summary>
        [JsonProperty("Function")]
        public FunctionModel FunctionName { get; set; }

        [JsonProperty("Recommend")]
        public int RecommendFlag { get; set; }
    }
}
