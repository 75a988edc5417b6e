/*
 * Newtonsoft.Json shapes for a discount list response. DiscountModel wraps a status code, a
 * message and DiscountsData. DiscountsData holds a total and the list of DiscountsInfo entries.
 * Each entry carries per-language texts and links as lang_configs, and exclude_pids pairs a pid
 * with a language.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ReiBoot.Models
{
    public class DiscountModel
    {
        [JsonProperty("code")]
        public int Code { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }

        [JsonProperty("data")]
        public DiscountsData Data { get; set; }
    }

    public class DiscountsData
    {
        [JsonProperty("total")]
        public int Total { get; set; }

        /// <summary>
        /// The JSON key is list while the property is Infos; deserialization follows the attribute,
        /// so renaming Infos is harmless.
        /// </summary>
        [JsonProperty("list")]
        public List<DiscountsInfo> Infos { get; set; }
    }

    public class DiscountsInfo
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("type")]
        public int Type { get; set; }

        [JsonProperty("pid")]
        public int Pid { get; set; }

        /// <summary>
        /// Discount is kept as a string, not a number, so any arithmetic on it needs parsing first.
        /// </summary>
        [JsonProperty("discount")]
        public string Discount { get; set; }

        [JsonProperty("code")]
        public string Code { get; set; }

        [JsonProperty("image")]
        public string Image { get; set; }

        [JsonProperty("status")]
        public int Status { get; set; }

        /// <summary>
        /// remind_type arrives as a string, while Type, Status and User_tag in this class are
        /// integers.
        /// </summary>
        [JsonProperty("remind_type")]
        public string Remind_type { get; set; }

        [JsonProperty("user_tag")]
        public int User_tag { get; set; }

        [JsonProperty("lang_configs")]
        public List<lang_configs> Lang_Configs { get; set; }
    }

    public class lang_configs
    {
        [JsonProperty("is_parent_pid")]
        public int Is_parent_pid { get; set; }

        [JsonProperty("pid")]
        public int Pid { get; set; }

        [JsonProperty("lang_code")]
        public string Lang_code { get; set; }

        [JsonProperty("text")]
        public string Text { get; set; }

        [JsonProperty("url")]
        public string Url { get; set; }
    }

    public class exclude_pids
    {
        /// <summary>
        /// Pid is a string here, whereas the pid fields of DiscountsInfo and lang_configs are
        /// integers.
        /// </summary>
        [JsonProperty("pid")]
        public string Pid { get; set; }

        [JsonProperty("lang")]
        public string Lang { get; set; }
    }
}
