/*
 * Handler signature for dialog view-model user events, taking the sender and plain EventArgs.
 */
using System;

namespace ReiBoot.ViewModels.DialogVM
{
	public delegate void UserEventHandler(object sender, EventArgs e);
}
