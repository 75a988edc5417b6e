// Stand-in for the maker's TS.MvvmLight library: the property-change base, handed on to MVVM Light's ObservableObject.
namespace TS.MvvmLight
{
    public class BindBase : GalaSoft.MvvmLight.ObservableObject
    {
    }
}
