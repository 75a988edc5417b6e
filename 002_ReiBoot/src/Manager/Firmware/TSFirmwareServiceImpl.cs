/*
 * Asks the firmware service which firmware is available for one device by POSTing the model and
 * ECID as JSON. Each instance is fixed at construction to either the beta endpoint or the common
 * endpoint. The host comes from the FirmwareServer setting or, failing that, the regional default.
 * The reader callback turns each entry of the reply's Message array into a FirmwareInfo and adds
 * it to the list GetFirmwareInfos returns, which is empty when the call failed or returned
 * nothing.
 */
using AppService;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ReiBoot.Helper;
using ReiBoot.Interface;
using ReiBoot.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace ReiBoot.Manager.Firmware
{
    /// <summary>
    /// Serialized as {"ecid": ..., "model": ...}, with a null value written as null.
    /// </summary>
    public class TSFirmwareRequestData
    {
        [JsonProperty(PropertyName = "ecid")]
        public string Ecid { get; set; }

        [JsonProperty(PropertyName = "model")]
        public string Model { get; set; }
    }

    public class TSFirmwareServiceImpl : IFirmwareService
    {
        /// <summary>
        /// Chosen once in the constructor. When true, every request from this instance goes to the
        /// beta path.
        /// </summary>
        protected bool _isBateVersion;

        protected string ApiDomain
        {
            get
            {
                // The setting "FirmwareServer" points the service elsewhere; otherwise the
                // regional site flag picks a separate host.
                string server = ConfigHelper.GetAppConfig("FirmwareServer");
                if (!string.IsNullOrEmpty(server))
                    return server;
                if (SiteHelper.IsCNSite)
                    return "https://firmware-cn.example";
                else
                    return "https://firmware.example";
            }
        }

        public TSFirmwareServiceImpl(bool isBateVersion)
        {
            _isBateVersion = isBateVersion;
        }

        /// <summary>
        /// For the common endpoint this returns the host followed by /get-firmware/common.
        /// </summary>
        protected string GetRequestFirmwareApi(bool isBeta)
        {
            if (isBeta)
                return ApiDomain + "/get-firmware/beta";

            return ApiDomain + "/get-firmware/common";
        }

        public FirmwareInfo GetFirmwareInfo(string deviceType, string ecid)
        {
            throw new NotSupportedException();
        }

        public List<FirmwareInfo> GetFirmwareInfos(string deviceType, string ecid)
        {
            string requestUrl = GetRequestFirmwareApi(_isBateVersion);

            var reqData = new TSFirmwareRequestData() { Ecid = ecid, Model = deviceType };
            var reqDataStr = JsonConvert.SerializeObject(reqData);

            List<FirmwareInfo> infos = new List<FirmwareInfo>();

            Func<StreamReader, bool> ProcessStreamReader = (p) =>
            {
                string str = p.ReadToEnd();
                // An empty body, an unparsable body (which is logged) or a nonzero code leaves the
                // list empty and reports false.
                if (string.IsNullOrEmpty(str))
                    return false;
                
                JObject o = null;
                try
                {
                    o = JObject.Parse(str);
                }
                catch (Exception ex)
                {
                    LogHelper.WriteLog($"TSFirmwareRequestData GetFirmwareInfos Exception:{ex.Message}",ex);
                }
                if (o == null)
                    return false;

                // The reply must carry an integer "code", and 0 means success.
                int code = (int)o.GetValue("code");

                LogHelper.WriteLog($"TSFirmwareRequestData code {code}");
                if (code != 0)
                    return false;

                JArray jaFirmwares = o.GetValue("Message") as JArray;
                if (jaFirmwares != null && jaFirmwares.Count > 0)
                {
                    foreach (JToken t in jaFirmwares)
                    {
                        JObject tokenFirmware = t.ToObject<JObject>();

                        FirmwareInfo fi = new FirmwareInfo();

                        // Identifier is the requested device type, not a value from the reply.
                        // Device, ReleaseDate and UploadDate stay unset.
                        fi.Identifier = deviceType;
                        fi.Version = tokenFirmware.GetValue("version")?.ToString();
                        fi.BuildId = tokenFirmware.GetValue("buildid")?.ToString();
                        fi.Sha1Sum = tokenFirmware.GetValue("sha1sum")?.ToString();
                        fi.Md5Sum = tokenFirmware.GetValue("md5sum")?.ToString();
                        fi.Size = tokenFirmware.GetValue("filesize")?.ToString();
                        fi.Url = tokenFirmware.GetValue("url")?.ToString();
                        // Every entry from this service is marked signed.
                        fi.Signed = true;
                        fi.Filename = Path.GetFileName(fi.Url);

                        infos.Add(fi);
                    }
                }

                return infos.Count > 0;
            };

            // The callback fills infos during this call. The JSON body is sent with content type
            // application/json.
            WebapiHelper.RequestWebapi("POST", requestUrl, ProcessStreamReader, reqDataStr, "application/json");

            return infos;
        }
    }
}
