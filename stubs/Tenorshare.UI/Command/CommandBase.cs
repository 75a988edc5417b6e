// Stand-in for the maker's Tenorshare.UI library: the base of its commands, Peldabex.UI's under this name.
namespace Tenorshare.UI.Command
{
    public abstract class CommandBase : Peldabex.UI.Command.CommandBase
    {
    }
}
