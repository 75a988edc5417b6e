// Stand-in for the maker's CommonRegister library: the logged-on account and its licence (the
// property names are those of the account server's JSON).
namespace CommonRegister.Models.HttpJsons
{
    public class LogonResponseData
    {
        public string email { get; set; }

        public LogonAuthData auth { get; set; }
    }

    public class LogonAuthData
    {
        /// <summary>
        /// Devices the licence allows; -1 for no limit.
        /// </summary>
        public int total_devices { get; set; }

        public int used_devices { get; set; }
    }
}
