// Stand-in for the maker's CommonRegister library: where a "buy" request comes from.
namespace CommonRegister.Models
{
    public enum EnumBuyType
    {
        /// <summary>
        /// The buy button of the register window.
        /// </summary>
        LaunchTabBuy
    }
}
