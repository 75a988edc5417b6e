/*
 * Looks up firmware for one device type on the release index, using two request formats.
 * GetFirmwareInfo asks the v2.1 "latest" endpoint first. If that yields nothing, it falls back to
 * the first entry of the v4 device listing. GetFirmwareInfos reads the v4 listing and keeps only
 * the entries marked signed. Each request hands WebapiHelper.RequestWebapi a reader callback that
 * parses the body and fills a local captured by the closure, and the method returns that local
 * after the call.
 */
using Newtonsoft.Json.Linq;
using ReiBoot.Helper;
using ReiBoot.Interface;
using ReiBoot.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TS.Common.Helper;

namespace ReiBoot.Manager.Firmware
{
    /// <summary>
    /// Keeps no state between calls, so every lookup is a fresh request to the host chosen by
    /// IpswMeServer.
    /// </summary>
    class IpswMeFirmwareServiceImpl : IFirmwareService
    {
        /// <summary>
        /// The release index's address; the setting "IpswMeServer" points it elsewhere.
        /// </summary>
        private static string IpswMeServer
        {
            get
            {
                // The setting is looked up on every access. A missing or empty setting selects the
                // built-in host.
                string server = ConfigHelper.GetAppConfig("IpswMeServer");
                return string.IsNullOrEmpty(server) ? "https://api.ipsw.me" : server;
            }
        }

        /// <summary>
        /// Returns null for a null or empty device type, and also when neither endpoint produced an
        /// entry.
        /// </summary>
        public FirmwareInfo GetFirmwareInfo(string deviceType, string ecid)
        {
            FirmwareInfo info = null;

            if (!string.IsNullOrEmpty(deviceType))
            {
                info = GetFirmwareDataFromIpswMeV2(deviceType);

                // The v4 listing is consulted only when the v2.1 request left info null, for
                // example after an empty list or when the callback never ran.
                if (info == null)
                {
                    info = GetFirmwareDataFromIpswMeV4(deviceType);
                }
            }
            
            return info;
        }

        /// <summary>
        /// Returns null for a null or empty device type. Otherwise it returns a list, which is
        /// empty when the device has no signed firmware.
        /// </summary>
        public List<FirmwareInfo> GetFirmwareInfos(string deviceType, string ecid)
        {
            List<FirmwareInfo> infos = null;

            if (!string.IsNullOrEmpty(deviceType))
            {
                infos = GetFirmwareDatasFromIpswMeV4(deviceType);
            }

            return infos;
        }

        private FirmwareInfo GetFirmwareDataFromIpswMeV2(string deviceType)
        {
            // For device type "iPhone10,3" this builds the server address followed by
            // /v2.1/iPhone10,3/latest/info.json.
            string requestUrl = string.Format(IpswMeServer + "/v2.1/{0}/latest/info.json", deviceType);
            FirmwareInfo fi = null;

            // The callback assigns the captured fi and reports true only when the JSON array had a
            // first element. Later elements are ignored.
            Func<StreamReader, bool> ProcessStreamReader = (p) =>
            {
                bool res = false;
                List<FirmwareInfo> list = (List<FirmwareInfo>)TS.Common.Helper.ObjSerializer.JsonToObject(p, typeof(List<FirmwareInfo>));
                fi = list.FirstOrDefault();
                if (fi != null)
                {
                    // Any exception from Path.GetFileName is swallowed. Filename then stays unset,
                    // but the entry still counts as found.
                    try
                    {
                        fi.Filename = Path.GetFileName(fi.Url);

                    }
                    catch
                    {
                    }

                    res = true;
                }

                return res;
            };
            // fi is read only after RequestWebapi returns, so the method returns whatever the
            // callback left in it, or null.
            WebapiHelper.RequestWebapi("GET", requestUrl, ProcessStreamReader);

            return fi;
        }

        private FirmwareInfo GetFirmwareDataFromIpswMeV4(string deviceType)
        {
            // This is the same URL the list method uses: the server address followed by
            // /v4/device/ and the device type.
            var requestUrl = string.Format(IpswMeServer + "/v4/device/{0}", deviceType);

            FirmwareInfo fi = null;

            Func<System.IO.StreamReader, bool> ProcessStreamReader = (p) =>
            {
                bool res = false;
                // The whole body is parsed as one JSON object. The top-level "name" is the device
                // name, copied into each record built from it.
                JObject o = JObject.Parse(p.ReadToEnd());
                
                JArray jaFirmwares = o.GetValue("firmwares") as JArray;
                if (jaFirmwares != null && jaFirmwares.Count > 0)
                {
                    // Only the first firmware entry is taken, signed or not. For a listing [A, B]
                    // the result describes A.
                    var tokenFirmware = jaFirmwares[0] as JObject;

                    if (tokenFirmware != null)
                    {
                        fi = new FirmwareInfo();

                        fi.Device = o.GetValue("name")?.ToString();
                        fi.Identifier = tokenFirmware.GetValue("identifier")?.ToString();
                        fi.Version = tokenFirmware.GetValue("version")?.ToString();
                        fi.BuildId = tokenFirmware.GetValue("buildid")?.ToString();
                        fi.Sha1Sum = tokenFirmware.GetValue("sha1sum")?.ToString();
                        fi.Md5Sum = tokenFirmware.GetValue("md5sum")?.ToString();
                        fi.Size = tokenFirmware.GetValue("filesize")?.ToString();
                        fi.ReleaseDate = tokenFirmware.GetValue("releasedate")?.ToString();
                        fi.UploadDate = tokenFirmware.GetValue("uploaddate")?.ToString();
                        fi.Url = tokenFirmware.GetValue("url")?.ToString();
                        fi.Signed = tokenFirmware.GetValue("signed").ToObject<bool>();
                        // Filename is the last segment of the URL, so a URL ending in
                        // /Restore.ipsw gives Restore.ipsw.
                        fi.Filename = Path.GetFileName(fi.Url);

                        res = true;
                    }
                }

                return res;
            };

            WebapiHelper.RequestWebapi("GET", requestUrl, ProcessStreamReader);

            return fi;
        }

        private List<FirmwareInfo> GetFirmwareDatasFromIpswMeV4(string deviceType)
        {
            var requestUrl = string.Format(IpswMeServer + "/v4/device/{0}", deviceType);

            // The list is created before the request, so the method returns a list rather than
            // null even when the callback never runs.
            List<FirmwareInfo> list = new List<FirmwareInfo>();

            Func<System.IO.StreamReader, bool> ProcessStreamReader = (p) =>
            {
                JObject o = JObject.Parse(p.ReadToEnd());

                JArray jaFirmwares = o.GetValue("firmwares") as JArray;
                if (jaFirmwares != null && jaFirmwares.Count > 0)
                {
                    foreach (JToken t in jaFirmwares)
                    {
                        JObject tokenFirmware = t.ToObject<JObject>();

                        bool signed = tokenFirmware.GetValue("signed").ToObject<bool>();
                        // Unsigned entries are dropped. A listing of three entries of which one is
                        // signed yields a one-item list.
                        if (signed)
                        {
                            FirmwareInfo fi = new FirmwareInfo();

                            fi.Device = o.GetValue("name")?.ToString();
                            fi.Identifier = tokenFirmware.GetValue("identifier")?.ToString();
                            fi.Version = tokenFirmware.GetValue("version")?.ToString();
                            fi.BuildId = tokenFirmware.GetValue("buildid")?.ToString();
                            fi.Sha1Sum = tokenFirmware.GetValue("sha1sum")?.ToString();
                            fi.Md5Sum = tokenFirmware.GetValue("md5sum")?.ToString();
                            fi.Size = tokenFirmware.GetValue("filesize")?.ToString();
                            fi.ReleaseDate = tokenFirmware.GetValue("releasedate")?.ToString();
                            fi.UploadDate = tokenFirmware.GetValue("uploaddate")?.ToString();
                            fi.Url = tokenFirmware.GetValue("url")?.ToString();
                            fi.Signed = signed;
                            fi.Filename = Path.GetFileName(fi.Url);

                            list.Add(fi);
                        }
                    }
                   
                }

                // Reports true to the helper when at least one signed entry was found. The list is
                // returned either way.
                return list.Count > 0;
            };

            WebapiHelper.RequestWebapi("GET", requestUrl, ProcessStreamReader);
            return list;
        }
    }
}
