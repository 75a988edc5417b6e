/*
 * Holds two static lookup tables that chain together: LanguageCurTypeDir maps a language code to a
 * currency code, and CurrencyDir maps that code to its display symbol, so ja gives JPY and then 円.
 * Both use the default case-sensitive string comparer, and a language without an entry gets no
 * currency from here.
 */
using System.Collections.Generic;

namespace ReiBoot.Helper
{
    public class DictionaryHelper
    {
        /// <summary>
        /// 货币对应符号
        /// </summary>
        public static Dictionary<string, string> CurrencyDir = new Dictionary<string, string>()
        {
            { "USD", "$" },
            { "EUR", "€" },
            { "JPY", "円" },
            { "TWD", "NT$" },
            { "KRW", "₩" },
            { "THB", "฿" },
        };
        /// <summary>
        /// key为语言缩写，value为货币类型缩写
        /// </summary>
        public static Dictionary<string, string> LanguageCurTypeDir = new Dictionary<string, string>()
        {
            { "ar", "USD" },
            { "en", "USD" },
            { "id", "USD" },
            { "my", "USD" },
            { "nl", "USD" },
            { "pt", "USD" },
            { "ru", "USD" },
            { "tr", "USD" },
            { "zhcn", "USD" },
            { "es", "EUR" },
            { "fr", "EUR" },
            { "de", "EUR" },
            { "it", "EUR" },
            { "ja", "JPY" },
            { "zhtw", "TWD" },
            { "ko", "KRW" },
            { "th", "THB" },
        };
    }
}
