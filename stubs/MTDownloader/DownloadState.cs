// Stand-in for the maker's MTDownloader library: where a download stands. A failed download is
// Completed too (its DownloadCompletedEventArgs says it did not succeed).
namespace MTDownloader.Business.Contract.Enums
{
    public enum DownloadState
    {
        Initialized,
        Downloading,
        Completed,
        Cancelled
    }
}
