/*
 * Defines the handler signature for events that carry DriveDetectorEventArgs.
 */
namespace ReiBoot.Helper.DF
{
    public delegate void DriveDetectorEventHandler(object sender, DriveDetectorEventArgs e);
}
