/*
 * Newtonsoft.Json shape of an API reply with a status, a message and a single DiscountsInfo2 body.
 * Both types override ToString to produce one-line dumps for logging.
 */
using Newtonsoft.Json;

namespace ReiBoot.Models
{
    /// <summary>
    /// API返回的信息包
    /// </summary>
    public class DiscountsMessage
    {
        [JsonProperty("status")]
        public int Status { get; set; }

        [JsonProperty("msg")]
        public string Msg { get; set; }

        [JsonProperty("body")]
        public DiscountsInfo2 Body { get; set; }

        public override string ToString()
        {
            // Body is formatted through DiscountsInfo2.ToString, so the body fields appear nested
            // in the output; a null Body prints as an empty slot.
            return string.Format("Status:{0}, Msg:{1}, Body:{2}", Status, Msg, Body);
        }
    }

    public class DiscountsInfo2
    {
        /// <summary>
        /// Unlike DiscountsInfo, Id and Pid arrive as strings in this reply.
        /// </summary>
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("pid")]
        public string Pid { get; set; }

        /// <summary>
        /// 折扣
        /// </summary>
        [JsonProperty("discount")]
        public string Discount { get; set; }

        /// <summary>
        /// 折扣码
        /// </summary>
        [JsonProperty("code")]
        public string Code { get; set; }

        [JsonProperty("image")]
        public string Image { get; set; }

        [JsonProperty("status")]
        public int Status { get; set; }

        public override string ToString()
        {
            return string.Format("ID:{0}, Pid:{1}, Discount:{2}, Code:{3}, Image:{4}, Status:{5}", Id, Pid, Discount,
                                 Code, Image, Status);
        }
    }
}
