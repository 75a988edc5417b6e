// Stand-in for the maker's AppService library: the log the framework and the program write to.
namespace AppService.Component
{
    public interface ILog
    {
        void Info(string info);

        void Error(string msg);
    }
}
