/*
 * Looks up localized problem lists from Config\iOSProblem.json in the application directory. The
 * JSON is read once into a static dictionary keyed by problem type name. GetProblemList re-parses
 * the entry for the requested type as a map from language name to string list. It returns the list
 * for the given language, or null when a step finds nothing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using AppService.Component;
using Newtonsoft.Json;
using ReiBoot.Enum;
using TS.Common.Helper;

namespace ReiBoot.Helper
{
    public class iOSProblemHelper
    {
        protected static System.Collections.Generic.Dictionary<string, object> _dataModel = null;

        public static List<string> GetProblemList(ReiBoot.Enum.iOSProblemType problemType, LanguageItemInfo languageInfo)
        {
            string strproblemType = problemType.ToString();

            var currentLanguageInfo = languageInfo;

            if (currentLanguageInfo == null)
                return null;

            if (_dataModel == null)
            {
                _dataModel = InitDataModel();
            }

            Dictionary<string, List<string>> strValues = null;

            foreach (var item in _dataModel)
            {
                // The type key is compared with the enum member name ignoring case, but the
                // language lookup below uses Name as an exact key; {"English":["a","b"]} returns
                // ["a","b"] only for Name "English".
                if (strproblemType.Equals(item.Key, StringComparison.InvariantCultureIgnoreCase))
                {
                    // The stored value is a Json.NET token; its ToString gives JSON text, which is
                    // parsed again into the typed dictionary.
                    strValues = JsonConvert.DeserializeObject<Dictionary<string, List<string>>>(item.Value.ToString());
                    break;
                }
            }
            if (strValues == null)
                return null;

            List<string> list = null;

            if (strValues.ContainsKey(currentLanguageInfo.Name))
            {
                list = strValues[currentLanguageInfo.Name];
            }
            
            return list;
        }


        #region 
        protected static Dictionary<string, Object> InitDataModel()
        {
            Dictionary<string, Object> data = null;

            using (FileStream fs = new FileStream(AppDomain.CurrentDomain.BaseDirectory + @"Config\iOSProblem.json", FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                using (StreamReader streamReader = new StreamReader(fs, Encoding.Default))
                {
                    try
                    {
                        var serializer = new JsonSerializer();
                        var reader = new JsonTextReader(streamReader);
                        data = serializer.Deserialize<Dictionary<string, Object>>(reader);
                    }
                    catch (Exception)
                    {
                        // A parse failure returns null instead of throwing; a missing file throws
                        // from the FileStream constructor, which is outside this try.
                        return data;
                    }
                }
            }
            return data;

        }
        #endregion


    }
}
