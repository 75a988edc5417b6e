/*
 * Builds a signed query URL for a campaign-configuration service, fetches it with an HTTP GET and
 * turns the JSON answer into a DiscountModel. DiscountUrl collects the public properties of
 * DiscountParameter except Isformal and adds a seconds timestamp. It sorts the pairs by key, joins
 * them into a query string and appends an MD5 signature of that string plus a key. GetDiscountInfo
 * either calls a caller-supplied fetch function or uses HttpWebGet on that URL. Fetch and parse
 * errors are logged rather than thrown, and a result with an empty Infos list gets Code 0.
 */
using Newtonsoft.Json;
using ReiBoot.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using TS.Common.Helper;

namespace ReiBoot.Helper
{
    public class DiscountParameter
    {
        public int Parent_pid { get; set; } // 主产品pid 必传 不能为空

        public int Type { get; set; } = 1;// 0 只要促销产品信息 1 所有促销信息 2 常规促销信息  非必传 默认1 

        public bool Isformal { get; set; } = true;// true-正式环境地址 false-测试环境地址 非必传默认正式环境

    }

    public class DiscountInfoHelper
    {
        public static string DiscountUrl(DiscountParameter discountParameter)
        {
            // int defaults to 0, so an unset Parent_pid throws here. The second GetDiscountInfo
            // overload calls this outside its try, so the exception reaches its caller.
            if (discountParameter.Parent_pid == 0)
            {
                throw new Exception("主产品Pid没赋值");
            }
            // The setting "CampaignServer" points the request at another address.
            string server = ConfigHelper.GetAppConfig("CampaignServer");
            if (string.IsNullOrEmpty(server))
            {
                server = discountParameter.Isformal ? "https://campaign-web.example" : "https://campaign-web-test.example";
            }
            string url = server + "/api/v1/ActTempConfigList?";

            DateTime dateTime = DateTime.Now;
            // Seconds since the Unix epoch, but measured from DateTime.Now in local time, so the
            // value differs from a UTC timestamp by the machine's offset; the cast drops
            // fractions.
            ulong timestamp = (ulong)(dateTime.Subtract(new DateTime(1970, 1, 1))).TotalSeconds;

            Type t = typeof(DiscountParameter);
            Dictionary<string, object> dic = new Dictionary<string, object>();
            // Reflection picks up every public property, so a property added to DiscountParameter
            // joins both the query and the signature; Isformal is left out because it only chooses
            // the server.
            PropertyInfo[] properties = t.GetProperties(); //获取当前type公共属性
            try
            {
                for (int i = 0; i < properties.Length; i++)
                {
                    if (!properties[i].Name.Equals("Isformal"))
                    {
                        var objValue = properties[i].GetValue(discountParameter);
                        if (objValue != null)
                        {
                            dic.Add(properties[i].Name, objValue);
                        }
                    }
                }

                dic.Add("timestamp", timestamp);


                string appkey = "YOUR_APP_KEY";

                string Paramter = "";

                // The default string comparer sorts the keys as Parent_pid, timestamp, Type; the
                // signature depends on this order.
                dic = dic.OrderBy(p => p.Key).ToDictionary(p => p.Key, o => o.Value);

                foreach (var kv in dic)
                {
                    Paramter += string.Format("{0}={1}&", kv.Key, kv.Value);
                }
                // Drops the trailing '&'; timestamp is always present, so the string is never
                // empty at this point.
                Paramter = Paramter.Remove(Paramter.Length - 1);

                // The signature is the lowercase MD5 of the lowercased parameter string followed
                // by the key, and the URL carries that same lowercased string, so keys go out as
                // parent_pid and type.
                string sign = StringMD5Helper.CalcMD5(Paramter.ToLower() + appkey).ToLower();

                url += Paramter.ToLower() + "&verify=" + sign;
            }
            catch (Exception e)
            {
                // On failure the URL is returned without parameters or signature.
                LogHelper.WriteLog($"DiscountUrl:{e}");
            }

            return url;
        }
        public static DiscountModel GetDiscountInfo(DiscountParameter discountParameter, Func<DiscountParameter, string> Get)
        {
            DiscountModel discountModel = new DiscountModel();
            try
            {
                string Result = Get.Invoke(discountParameter);
                if (!string.IsNullOrEmpty(Result))
                {
                    discountModel = JsonConvert.DeserializeObject<DiscountModel>(Result);
                }

                // A null Data or Infos leaves Code as the server sent it; only an empty Infos list
                // forces Code to 0.
                if (discountModel.Data?.Infos?.Count == 0)
                {
                    discountModel.Code = 0;
                }
            }
            catch (Exception e)
            {
                LogHelper.WriteLog($"GetDiscountInfo:{e}");
            }

            return discountModel;
        }
        public static DiscountModel GetDiscountInfo(DiscountParameter discountParameter)
        {
            DiscountModel discountModel = new DiscountModel();

            string url = DiscountUrl(discountParameter);

            try
            {
                string Result = HttpWebGet(url);
                if (!string.IsNullOrEmpty(Result))
                {
                    discountModel = JsonConvert.DeserializeObject<DiscountModel>(Result);
                    if (discountModel.Data?.Infos?.Count == 0)
                    {
                        discountModel.Code = 0;
                    }
                }
            }
            catch (Exception e)
            {
                // Unlike the delegate overload, a fetch or parse failure here also sets Code to 0.
                discountModel.Code = 0;
                LogHelper.WriteLog($"GetDiscountInfo:{e}");
            }

            return discountModel;
        }

        /// <summary>
        /// Returns the body only for status 200. Anything else, including error statuses that
        /// GetResponse raises as exceptions, is logged and gives null. The certificate callback and
        /// protocol set here are process-wide ServicePointManager settings, so they also apply to
        /// later requests elsewhere in the process.
        /// </summary>
        public static string HttpWebGet(string url)
        {
            string result = null;
            try
            {
                System.Net.ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(WebapiHelper.CheckValidationResult);
                System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                HttpWebRequest httpWebRequest = WebRequest.Create(url) as HttpWebRequest;
                httpWebRequest.ProtocolVersion = HttpVersion.Version10;
                httpWebRequest.Method = "GET";

                HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();

                HttpStatusCode httpStatusCode = httpWebResponse.StatusCode;

                if (System.Net.HttpStatusCode.OK.Equals(httpStatusCode))
                {
                    System.IO.StreamReader sr = new System.IO.StreamReader(httpWebResponse.GetResponseStream());
                    result = sr.ReadToEnd();
                }
            }
            catch (Exception e)
            {
                LogHelper.WriteLog($"HttpWebGetFail:{e}");
            }
            return result;
        }
    }

}
