// Stand-in for the maker's MTDownloader library: builds a download of one address.
using System;
using MTDownloader.Business.Contract;

namespace MTDownloader.Business.DownloadBuilder
{
    public class MultiPartDownloadBuilder
    {
        private readonly int _numberOfParts;

        public MultiPartDownloadBuilder(int numberOfParts)
        {
            _numberOfParts = numberOfParts;
        }

        public IDownload Build(Uri url)
        {
            return new MultiPartDownload(url, _numberOfParts);
        }
    }
}
