// Stand-in for the maker's TS.Common models: one plan (price, currency, cycle) of the shop.
namespace TS.Common.Models
{
    public class GoodsModel
    {
        public double Price { get; set; }

        public double Former_price { get; set; }

        public string Currency { get; set; }

        public int Cycle_type { get; set; }
    }
}
