/*
 * Maps the JSON property PlanB to a HotfixInfo, which starts out empty.
 */
using ReiBoot;
using ReiBoot.Helper;

using ReiBoot.Models;

namespace ReiBoot.Manager
{
    /// <summary>
    /// json数据类型处理
    /// </summary>
    public class FileJudgeInfo
    {
        [Newtonsoft.Json.JsonProperty("PlanB")]
        public HotfixInfo PlanB = new HotfixInfo();
    }

}
