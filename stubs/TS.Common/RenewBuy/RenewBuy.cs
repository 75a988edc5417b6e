// Stand-in for the maker's renewal-purchase service: a plain stand-in that keeps the product id
// and the user's e-mail it is given and offers nothing.
namespace TS.Common.RenewBuy
{
    public class RenewBuy
    {
        public static RenewBuy Instance { get; } = new RenewBuy();

        public int Pid { get; set; }

        public string Email { get; set; } = string.Empty;

        /// <summary>
        /// The stand-in shows nothing, so it has no texts to switch.
        /// </summary>
        public void ChangeLanguage(string language)
        {
        }
    }
}
