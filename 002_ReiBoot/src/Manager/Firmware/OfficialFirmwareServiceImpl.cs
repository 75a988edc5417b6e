/*
 * Builds a per-device firmware table from the catalogue server's property-list version document
 * and answers lookups from it. The first call to GetFirmwareInfo or GetFirmwareInfos runs
 * InitFirmwareFile. That method downloads and decompresses the document and walks the last entry
 * under MobileDeviceSoftwareVersionsByVersion. For each device type it stores one record in
 * firmwareInfoDic, requesting the size of each http firmware URL along the way. Lookups are served
 * from that table, and a load that fails is retried on the next lookup.
 */
using AppService;
using ReiBoot.Helper;
using ReiBoot.Interface;
using ReiBoot.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Serialization;
using TS.Common.PList;
using TS.Common.PList.Nodes;

namespace ReiBoot.Manager.Firmware
{
    /// <summary>
    /// Root of the parsed data. ID is the key of the version entry that was read, and
    /// DeviceSoftwareVersion holds one item per device that had a Restore section.
    /// </summary>
    [XmlRoot("Firmwares")]
    public class MobileDeviceSoftwareVersionsByVersion
    {
        [XmlAttribute("ID")]
        public string ID { get; set; }

        [XmlElement("DeviceSoftwareVersion")]
        public List<MobileDeviceSoftwareVersion> DeviceSoftwareVersion { get; set; }
    }

    public class MobileDeviceSoftwareVersion
    {
        [XmlAttribute("DeviceType")]
        public string DeviceType { get; set; }

        [XmlElement("FirmwareInfo")]
        public FirmwareInfo Info { get; set; }
    }

    public class OfficialFirmwareServiceImpl : IFirmwareService
    {
        /// <summary>
        /// Filled by InitFirmwareFile. Only devices with a Restore dictionary are added here,
        /// whereas firmwareInfoDic receives devices without one too.
        /// </summary>
        private MobileDeviceSoftwareVersionsByVersion netVersion;
        /// <summary>
        /// Set only after a complete load succeeds. A failed download leaves it false, so the next
        /// lookup downloads again.
        /// </summary>
        private bool _isInited;

        /// <summary>
        /// Keyed by device type with the default case-sensitive comparer. The first record stored
        /// for a key wins and is never replaced.
        /// </summary>
        private Dictionary<string, FirmwareInfo> firmwareInfoDic = new Dictionary<string, FirmwareInfo>();

        public OfficialFirmwareServiceImpl()
        {

        }

        private DictionaryNode DownloadFirmwareVersionInfo()
        {
            // The setting "OfficialFirmwareServer" points the catalogue request elsewhere.
            string requestUrl = ConfigHelper.GetAppConfig("OfficialFirmwareServer");
            if (string.IsNullOrEmpty(requestUrl))
            {
                requestUrl = "https://itunes.apple.com/WebObjects/MZStore.woa/wa/com.apple.jingle.appserver.client.MZITunesClientCheck/version";
            }
            HttpWebRequest wRequest = (HttpWebRequest)WebRequest.Create(requestUrl);

            if (requestUrl.StartsWith("https", StringComparison.OrdinalIgnoreCase))
            {
                wRequest = WebRequest.Create(requestUrl) as HttpWebRequest;
                // HTTPS requests are sent as HTTP/1.0.
                wRequest.ProtocolVersion = HttpVersion.Version10;
            }
            else
            {
                wRequest = WebRequest.Create(requestUrl) as HttpWebRequest;
            }

            // Posts an empty body and asks for gzip. Timeout allows 20 s for the response, and
            // ReadWriteTimeout allows 10 s for reading it.
            wRequest.Headers.Add("Accept-Encoding", "gzip");
            wRequest.Method = "POST";
            wRequest.KeepAlive = false;
            wRequest.Timeout = 20000;
            wRequest.ReadWriteTimeout = 10000;
            wRequest.ContentLength = 0;
            wRequest.AllowWriteStreamBuffering = false;

            try
            {
                using (WebResponse response = wRequest.GetResponse())
                {
                    using (var responseStream = response.GetResponseStream())
                    {
                        // The body always passes through GZipStream, so an uncompressed reply
                        // fails here and the exception reaches InitFirmwareFile.
                        System.IO.Compression.GZipStream compressed = new System.IO.Compression.GZipStream(responseStream, System.IO.Compression.CompressionMode.Decompress);
                        using (var memStream = new MemoryStream())
                        {
                            compressed.CopyTo(memStream);

                            // The decompressed document is buffered in memory first. Its root must
                            // be a dictionary or the cast throws.
                            return (DictionaryNode)PList.Load(memStream);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void InitFirmwareFile()
        {
            if (_isInited)
                return;

            netVersion = new MobileDeviceSoftwareVersionsByVersion();
            netVersion.DeviceSoftwareVersion = new List<MobileDeviceSoftwareVersion>();
            try
            {
                var root = DownloadFirmwareVersionInfo();
                var table = root.FirstOrDefault(rootPNode => rootPNode.Key.Equals("MobileDeviceSoftwareVersionsByVersion"));
                // Takes the last entry of the version dictionary in its stored order, and that
                // entry's key becomes netVersion.ID.
                var detail = ((DictionaryNode)table.Value).Last();
                netVersion.ID = detail.Key;
                if (((DictionaryNode)detail.Value).ContainsKey("MobileDeviceSoftwareVersions"))
                {
                    var list = ((DictionaryNode)detail.Value)["MobileDeviceSoftwareVersions"];
                    foreach (var pNode in (DictionaryNode)list)
                    {
                        // node is the device's own dictionary, and only its first entry is
                        // examined. An empty dictionary gives a null value and so a record holding
                        // just Identifier.
                        var node = ((DictionaryNode)list)[pNode.Key];

                        MobileDeviceSoftwareVersion deviceSoftwareVersio = new MobileDeviceSoftwareVersion();
                        deviceSoftwareVersio.DeviceType = pNode.Key;
                        deviceSoftwareVersio.Info = new FirmwareInfo();
                        deviceSoftwareVersio.Info.Identifier = pNode.Key;
                        var keyPair = ((DictionaryNode)node).FirstOrDefault();
                        var valueNode = keyPair.Value;

                        // Without a Restore dictionary the record keeps only Identifier and is not
                        // added to netVersion. It is still stored in firmwareInfoDic below.
                        if (valueNode != null && valueNode is DictionaryNode && ((DictionaryNode)valueNode).ContainsKey("Restore"))
                        {
                            DictionaryNode restoreNode = ((DictionaryNode)valueNode)["Restore"] as DictionaryNode;

                            if (restoreNode != null)
                            {
                                if (restoreNode.ContainsKey("BuildVersion"))
                                {
                                    deviceSoftwareVersio.Info.BuildId = ((StringNode)restoreNode["BuildVersion"]).Value;
                                }
                                if (restoreNode.ContainsKey("FirmwareSHA1"))
                                {
                                    deviceSoftwareVersio.Info.Sha1Sum = ((StringNode)restoreNode["FirmwareSHA1"]).Value;
                                }
                                if (restoreNode.ContainsKey("FirmwareURL"))
                                {
                                    deviceSoftwareVersio.Info.Url = ((StringNode)restoreNode["FirmwareURL"]).Value;
                                    // Filename is the last segment of FirmwareURL.
                                    deviceSoftwareVersio.Info.Filename = Path.GetFileName(deviceSoftwareVersio.Info.Url);
                                }
                                if (restoreNode.ContainsKey("ProductVersion"))
                                {
                                    deviceSoftwareVersio.Info.Version = ((StringNode)restoreNode["ProductVersion"]).Value;
                                }
                            }


                            netVersion.DeviceSoftwareVersion.Add(deviceSoftwareVersio);
                        }

                        if (!string.IsNullOrEmpty(deviceSoftwareVersio.Info.Url))
                        {
                            try
                            {
                                // Size is GetSize's byte count as text, so an https URL gives "0".
                                deviceSoftwareVersio.Info.Size = GetSize(deviceSoftwareVersio.Info.Url).ToString();
                            }
                            catch (Exception)
                            {
                                LogHelper.WriteLog("InitFirmwareFile GetSize Exception. DeviceType: " + pNode.Key + ", url:" + deviceSoftwareVersio.Info.Url);
                                // A failing size request skips the device, so it never reaches
                                // firmwareInfoDic, although it may already be in netVersion.
                                continue;
                            }
                        }

                        if (!firmwareInfoDic.ContainsKey(pNode.Key))
                        {
                            firmwareInfoDic.Add(pNode.Key, deviceSoftwareVersio.Info);
                        }
                    }
                }
                _isInited = true;
            }
            catch (Exception)
            {
                // Any failure ends the load with _isInited still false. Records added so far stay
                // in firmwareInfoDic, and the ContainsKey check skips them on the retry.
                return;
            }
        }

        private Int64 GetSize(string URL)
        {
            Int64 fileSize = 0;
            // Only plain http URLs are queried; any other scheme returns 0 without sending a
            // request.
            if (URL.ToLower().StartsWith("http://"))
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(URL);
                request.MaximumAutomaticRedirections = 4;
                // Response headers are limited to 4 KB and at most 4 redirects are followed. A
                // ContentLength of -1 from an unknown length is returned as it is.
                request.MaximumResponseHeadersLength = 4;
                request.Credentials = CredentialCache.DefaultCredentials;
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                fileSize = response.ContentLength;
                response.Close();
            }
            return fileSize;
        }

        public FirmwareInfo GetFirmwareInfo(string deviceType, string ecid)
        {
            // Loads the table on first use, and a failed load makes every later call try again.
            if (!_isInited)
            {
                InitFirmwareFile();
            }

            try
            {
                // Uses an exact key match on the device type, and an unknown type returns null. A
                // null device type throws inside ContainsKey, which is caught here, so it also
                // gives null.
                if (firmwareInfoDic != null && firmwareInfoDic.ContainsKey(deviceType))
                {
                    return firmwareInfoDic[deviceType];
                }
            }
            catch
            {
            }

            return null;
        }

        /// <summary>
        /// Wraps GetFirmwareInfo and returns a list holding the one cached record, or an empty
        /// list, but never null.
        /// </summary>
        public List<FirmwareInfo> GetFirmwareInfos(string deviceType, string ecid)
        {
            if (!_isInited)
            {
                InitFirmwareFile();
            }

            List<FirmwareInfo> list = new List<FirmwareInfo>();

            FirmwareInfo info = GetFirmwareInfo(deviceType, ecid);
            if(info != null)
                list.Add(info);

            return list;
        }
    }
}
