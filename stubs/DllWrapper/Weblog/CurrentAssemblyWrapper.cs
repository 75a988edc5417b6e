// Stand-in for the maker's DllWrapper library: one of the registration queries of its web-log
// module; it forwards to DllWrapper.Register.
namespace DllWrapper.Weblog
{
    public class CurrentAssemblyWrapper
    {
        private static readonly CurrentAssemblyWrapper _instance = new CurrentAssemblyWrapper();

        public static CurrentAssemblyWrapper Instance()
        {
            return _instance;
        }

        public bool IsRegsitered()
        {
            return Register.Register.Instance().IsRegsitered();
        }
    }
}
