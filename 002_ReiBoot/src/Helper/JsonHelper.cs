/*
 * Fetches JSON from a URL through WebapiHelper, or from a local file, and extracts one value. The
 * web methods pass a callback that parses the response stream and stores its result in a captured
 * local, which is returned after RequestWebapi comes back; the file method parses the file
 * directly. All three return null for empty arguments. When an exception escapes, they log it and
 * return whatever had been captured.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ReiBoot.Manager;
using ReiBoot.Models;
using System;
using System.IO;

namespace ReiBoot.Helper
{
    public class JsonHelper
    {
        public static string GetWebJsonValue(string jsonurl, string jsonparameter)
        {
            string jsonValue = null;
            if (string.IsNullOrEmpty(jsonurl) || string.IsNullOrEmpty(jsonparameter))
            {
                return null;
            }
            try
            {
                // The callback writes into jsonValue through the closure, so the returned value is
                // set only if the callback ran before RequestWebapi returned.
                Func<StreamReader, bool> func = delegate (StreamReader p)
                {
                    JObject jobject = JObject.Parse(p.ReadToEnd());
                    // A missing property makes the indexer return null, and ToString then throws
                    // inside the callback. A number value such as 5 comes back as its JSON text
                    // "5".
                    jsonValue = jobject[jsonparameter].ToString();
                    return jsonValue != null;
                };
                WebapiHelper.RequestWebapi("GET", jsonurl, func);
                return jsonValue;
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(string.Format("GetWebJsonValue is error:{0}", ex));
                return jsonValue;
            }
        }

        public static HotfixInfo GetWebJsonHotfixInfo(string jsonurl)
        {
            HotfixInfo jsonValue = null;
            bool hasData = false;
            if (string.IsNullOrEmpty(jsonurl))
            {
                return null;
            }
            try
            {
                Func<StreamReader, bool> func = delegate (StreamReader p)
                {
                    // The start event is sent each time the callback runs, before any parsing.
                    GA.GetInstance().SendMessageToGA(new GAMessageEx
                    {
                        EnumAction = GAAction.GetJsonFileStart,
                        Label = "Null"
                    });
                    FileJudgeInfo fileJudgeInfo = JsonConvert.DeserializeObject<FileJudgeInfo>(p.ReadToEnd());
                    // Only the PlanB section of the document is returned. A null document or a
                    // missing PlanB gives null and skips the finish event.
                    jsonValue = fileJudgeInfo?.PlanB;
                    hasData = jsonValue != null;
                    if (hasData)
                    {
                        GA.GetInstance().SendMessageToGA(new GAMessageEx
                        {
                            EnumAction = GAAction.GetJsonFileFinish,
                            Label = jsonValue.Version ?? "Null"
                        });
                    }
                    return hasData;
                };
                WebapiHelper.RequestWebapi("GET", jsonurl, func);
                return jsonValue;
            }
            catch (Exception ex)
            {
                // The log message reuses the GetWebJsonValue label.
                LogHelper.WriteLog(string.Format("GetWebJsonValue is error:{0}", ex));
                return jsonValue;
            }
        }

        public static string GetPathJsonValue(string jsonpath, string jsonparameter)
        {
            string fileValue = null;
            if (string.IsNullOrEmpty(jsonpath) || string.IsNullOrEmpty(jsonparameter))
            {
                return null;
            }
            try
            {
                JObject jsonObj = JObject.Parse(File.ReadAllText(jsonpath));
                // The string cast gives null for a missing property. A value that is not a JSON
                // primitive, such as an object, throws; the exception is logged and null is
                // returned.
                fileValue = (string)jsonObj[jsonparameter];
                return fileValue;
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(string.Format("GetPathJsonValue is error:{0}", ex));
                return fileValue;
            }
        }
    }
}
