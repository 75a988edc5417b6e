/*
 * Contract that exposes a BackTarget string and a check on whether navigating back is allowed.
 */
namespace ReiBoot.Interface
{
	public interface INavigationBack
	{
		string BackTarget
		{
			get;
		}

		bool CanNavigationBack();
	}
}
