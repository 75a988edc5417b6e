/*
 * Plain firmware description record: identifiers, version and build, checksums, size, dates,
 * download URL, file name and a signed flag. Every field is a string except Signed.
 */
namespace ReiBoot.Models
{
    public class FirmwareInfo
    {
        public string Identifier { get; set; }

        public string Version { get; set; }

        public string Device { get; set; }

        public string BuildId { get; set; }

        public string Sha1Sum { get; set; }

        public string Md5Sum { get; set; }

        public string Size { get; set; }

        public string ReleaseDate { get; set; }

        public string UploadDate { get; set; }

        public string Url { get; set; }

        public bool Signed { get; set; }

        public string Filename { get;set; }
    }
}
