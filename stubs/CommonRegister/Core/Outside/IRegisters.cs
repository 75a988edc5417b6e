// Stand-in for the maker's CommonRegister library: the registration context that other components
// (the embedded purchase) are given by the program.
namespace CommonRegister.Core.Outside
{
    public interface IRegisters
    {
        bool IsRegister { get; }

        bool IsEmailRegister { get; }

        string GetRegisterPhone();

        bool IPhoneRegister(string phone);

        void SetPhoneOnRegisterWin(string phone);

        void SetEmailAndCodeOnRegisterWin(string email, string code);

        bool IEmailAndCodeRegister(string email, string code);
    }
}
