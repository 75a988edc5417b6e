// Stand-in for the maker's online plan (price) query: the shop service is not reached here, so
// it writes the query to the program's log and finds no plans (the program then uses its own
// plan file). Prices are formatted for their currency.
using System.Collections.Generic;
using System.Globalization;
using log4net;
using TS.Common.Models;

namespace TS.Common.Helper
{
    public static class QueryProductMealHelper
    {
        private static readonly ILog _log = LogManager.GetLogger("loginfo");

        public class GoodsParameter
        {
            public int Pid { get; set; }

            public string Currency { get; set; }
        }

        public static List<GoodsModel> GetGoodsInfo(GoodsParameter parameter)
        {
            _log.Info(string.Format("Plan query (not sent): pid={0} currency={1}", parameter?.Pid, parameter?.Currency));
            return new List<GoodsModel>();
        }

        /// <summary>
        /// The price with the decimals its currency uses: none for JPY and KRW, two otherwise.
        /// </summary>
        public static string PriceStringFormat(string price, string currency)
        {
            if (!double.TryParse(price, NumberStyles.Float, CultureInfo.CurrentCulture, out double value)
                && !double.TryParse(price, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            {
                return price;
            }
            bool noDecimals = currency == "JPY" || currency == "KRW";
            return value.ToString(noDecimals ? "0" : "0.00", CultureInfo.InvariantCulture);
        }
    }
}
