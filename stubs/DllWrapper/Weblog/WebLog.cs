// Stand-in for the maker's DllWrapper library: one of the registration queries of its web-log
// module; it forwards to DllWrapper.Register.
namespace DllWrapper.Weblog
{
    public class WebLog
    {
        private static readonly WebLog _instance = new WebLog();

        public static WebLog Instance()
        {
            return _instance;
        }

        public bool IsRegsitered()
        {
            return Register.Register.Instance().IsRegsitered();
        }
    }
}
