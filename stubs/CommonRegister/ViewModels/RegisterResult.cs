// Stand-in for the maker's CommonRegister library: the outcome of a registration attempt, as the
// register window reports it.
namespace CommonRegister.ViewModels
{
    public enum RegisterResult
    {
        RegisterOK,
        RegisterFailed
    }

    public class RegisterInfoModel
    {
        public string RegisterEmail { get; set; }
    }
}
