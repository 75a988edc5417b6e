// Stand-in for the maker's ToolkitSupport library: the kinds of message the program and the
// toolkit exchange.
namespace ToolkitSupport.Message
{
    public enum OperationType
    {
        RegisterInfoChange
    }
}
