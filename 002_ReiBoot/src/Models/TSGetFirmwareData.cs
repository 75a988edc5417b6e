/*
 * Newtonsoft.Json request body for a firmware lookup. Ecid, Flashtypelab and Pcver start with
 * defaults that callers may overwrite, while Model and Time are left for the caller to fill.
 */
using Newtonsoft.Json;

namespace ReiBoot.Models
{
    /// <summary>
    /// 获取固件信息数据
    /// </summary>
    public class TSGetFirmwareData
    {
        [JsonProperty("ecid")]
        public string Ecid { get; set; } = "0";

        [JsonProperty("flashtypelab")]
        public int Flashtypelab { get; set; } = 1;

        [JsonProperty("model")]
        public string Model { get; set; }

        [JsonProperty("pcver")]
        public string Pcver { get; set; } = "7.98.65.39";

        /// <summary>
        /// 时间戳
        /// </summary>
        [JsonProperty("time")]
        public long Time { get; set; }
    }
}
