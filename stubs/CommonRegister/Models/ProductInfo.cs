// Stand-in for the maker's CommonRegister library: the product the register window is for (the
// program reads it from register.json beside the executable).
namespace CommonRegister.Models
{
    public class ProductInfo
    {
        public string ProductName { get; set; }
    }
}
