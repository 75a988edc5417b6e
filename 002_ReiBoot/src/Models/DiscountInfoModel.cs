/*
 * Plain holder for a discount's code, a presence flag, a link and display text, with no
 * serialization attributes.
 */
namespace ReiBoot.Models
{
    /// <summary>
    /// 折扣信息
    /// </summary>
    public class DiscountInfoModel
    {
        public string DisCountCode { get; set; }

        public bool IsHaveDisCount { get; set; }

        public string DisCountUri { get; set; }

        public string DiscountText { get; set; }
    }
}
