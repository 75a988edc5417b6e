// Stand-in for the maker's TS.UI library: the button a message dialog was closed with.
namespace TS.UI.Controls
{
    public enum MessageBoxResult
    {
        None,
        OK,
        Cancel,
        Yes,
        No
    }
}
