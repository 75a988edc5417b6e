// Stand-in for the maker's MTDownloader library: saves the download to one file.
using MTDownloader.Business.Contract;

namespace MTDownloader.Business
{
    public class DownloadToFileSaver
    {
        private readonly string _fileName;

        public DownloadToFileSaver(string fileName)
        {
            _fileName = fileName;
        }

        public void Attach(IDownload download)
        {
            MultiPartDownload.From(download).TargetFile = _fileName;
        }
    }
}
