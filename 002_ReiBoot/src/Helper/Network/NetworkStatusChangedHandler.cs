/*
 * Handler signature that receives the sender and a NetworkStatusChangedArgs describing the change.
 */
namespace ReiBoot.Helper.Network
{
	public delegate void NetworkStatusChangedHandler(object sender, NetworkStatusChangedArgs e);
}
