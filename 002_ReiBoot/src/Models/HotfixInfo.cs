using Newtonsoft.Json;

namespace ReiBoot.Models
{
    /// <summary>
    /// 补丁文件json数据格式
    /// </summary>
    public class HotfixInfo
    {
        /// <summary>
        /// 版本
        /// </summary>
        [JsonProperty("version")]
        public string Version { get; set; }

        /// <summary>
        /// MD5
        /// </summary>
        [JsonProperty("checksum")]
        public string MD5 { get; set; }

        /// <summary>
        /// 文件大小
        /// </summary>
        [JsonProperty("filesize")]
        public long Filesize { get; set; }

        /// <summary>
        /// 更新时间
        /// </summary>
        [JsonProperty("lasttime")]
        public string Lasttime { get; set; }

    }
}
