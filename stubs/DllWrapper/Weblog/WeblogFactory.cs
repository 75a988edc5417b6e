// Stand-in for the maker's DllWrapper library: one of the registration queries of its web-log
// module; it forwards to DllWrapper.Register.
namespace DllWrapper.Weblog
{
    public class WeblogFactory
    {
        private static readonly WeblogFactory _instance = new WeblogFactory();

        public static WeblogFactory Instance()
        {
            return _instance;
        }

        public bool IsRegsitered()
        {
            return Register.Register.Instance().IsRegsitered();
        }
    }
}
