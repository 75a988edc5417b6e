// Stand-in for the maker's DllWrapper library: one of the registration queries of its web-log
// module (its name is kept as the callers spell it); it forwards to DllWrapper.Register.
namespace DllWrapper.Weblog
{
    public class __nabaa111dbbab812e2ffa3ab7
    {
        private static readonly __nabaa111dbbab812e2ffa3ab7 _instance = new __nabaa111dbbab812e2ffa3ab7();

        public static __nabaa111dbbab812e2ffa3ab7 Instance()
        {
            return _instance;
        }

        public bool IsRegsitered()
        {
            return Register.Register.Instance().IsRegsitered();
        }
    }
}
