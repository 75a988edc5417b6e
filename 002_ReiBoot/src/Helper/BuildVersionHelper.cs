/*
 * Compares and orders firmware versions in two forms: dotted number versions such as 16.0.5, and
 * build strings such as 17G25E that a regex splits into number, letters, number and an optional
 * trailing letter. CompareNumberVersion compares dotted versions segment by segment, using the
 * same loop as IntNumberVersion, and falls back to CompareVersion's build comparison when they tie
 * or cannot be parsed. SortVersion splits a firmware list into beta, rc and release groups. It
 * sorts each group newest first through sortIntNumberVersion and IntNumberVersion, then joins the
 * groups in an order set by the upgrade flag. Each public method catches and logs its own
 * exceptions; CompareVersion and IntNumberVersion then return 0.
 */
#region 引用命名空间

using System;
using ReiBoot.Models;

using System.Collections.Generic;

using System.Text.RegularExpressions;

using System.Windows;

using System.Linq;

#endregion

namespace ReiBoot.Helper
{
    /// <summary>
    /// Holds no state, and every member is static, so the methods can be called in any order.
    /// </summary>
    class BuildVersionHelper
    {
        /// <summary>
        /// 升级vision有几种情况：
        /// 例1：16.0
        /// 例2：16.0.5
        /// 例3：16.0-beta
        /// 例4：15.5/15.5(Release)
        /// 例5：17.0.1-rc版
        /// 固件build版本形如 15H1993、17G25E，依次比较数字、字母、数字、尾字母
        /// </summary>
        /// <param name="buildversionA"></param>
        /// <param name="buildversionB"></param>
        /// <returns>
        /// 1：A 大于B
        /// 0：AB相同或无法判断
        /// -1：A小于B
        /// </returns>
        public static int CompareVersion(string buildversionA, string buildversionB, string versionA = null, string versionB = null)
        {
            try
            {
                // The 18.0 rule applies only when both number versions are given. When versionA is
                // 18.0, 18.0rc or 18.0 rc in any case, the build strings are ignored: the result
                // is -1 if versionB is later than 18.0 and 0 otherwise, including when versionB is
                // earlier. Example: versionB 18.1 splits into 18 and 1 against 18 and 0, so
                // IntNumberVersion gives 1 and this returns -1.
                if (!string.IsNullOrEmpty(versionA) && !string.IsNullOrEmpty(versionB))
                {
                    if (versionA.ToLower().Equals("18.0rc") || versionA.ToLower().Equals("18.0 rc") || versionA.ToLower().Equals("18.0"))
                    {
                        string version18 = "18.0";
                        if (BuildVersionHelper.IntNumberVersion(versionB, version18) > 0)
                        {
                            return -1;
                        }
                        else
                        {
                            return 0;
                        }
                    }
                }
              
                // Without both build strings there is nothing to order, so the result is the "same
                // or unknown" 0.
                if (string.IsNullOrEmpty(buildversionA) || string.IsNullOrEmpty(buildversionB))
                {
                    return 0;
                }
                // matched by beta，因为有44B1932等
                Regex regex = new Regex(@"(\d+)([A-Za-z]+)(\d+)([A-Za-z]?)");
                // Match is not anchored, so it uses the first number-letters-number run anywhere
                // in the string. Example: 15H1993 gives groups 15, H, 1993 and an empty fourth
                // group; 17G25E gives 17, G, 25 and E.
                Match aMatch = regex.Match(buildversionA);
                Match bMatch = regex.Match(buildversionB);
                // A build string with no such run gives 0 instead of an order.
                if (!aMatch.Success || !bMatch.Success)
                {
                    return 0;
                }
                // int.Parse overflows on a very long digit run; that exception reaches the catch
                // below, which returns 0.
                int a_beta = int.Parse(aMatch.Groups[1].Value);
                string A_alpha = aMatch.Groups[2].Value;
                int a_num = int.Parse(aMatch.Groups[3].Value);
                string a_charbeta = aMatch.Groups[4].Value;

                int b_beta = int.Parse(bMatch.Groups[1].Value);
                string B_alpha = bMatch.Groups[2].Value;
                int b_num = int.Parse(bMatch.Groups[3].Value);
                string b_charbeta = bMatch.Groups[4].Value;
                int match = 0;
                // The fields are compared in order (number, letters, number, trailing letter), and
                // the first difference decides. Example: 17G25 against 18A1 stops here with -1
                // because 17 < 18.
                if ((match = a_beta.CompareTo(b_beta)) != 0)
                {
                    return match;
                }

                // Letters compare ordinally without case, so h equals H, and multi-letter groups
                // compare character by character. The sign of string.Compare is returned, which
                // may be any negative or positive number, not exactly -1 or 1.
                if ((match = string.Compare(A_alpha, B_alpha, StringComparison.OrdinalIgnoreCase)) != 0)
                {
                    return match;
                }

                if ((match = a_num.CompareTo(b_num)) != 0)
                {
                    return match;
                }

                // A missing trailing letter is an empty string and sorts before any letter, so
                // 17G25E ranks above 17G25.
                return string.Compare(a_charbeta, b_charbeta, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(string.Format("CompareVersion is error:{0}", ex));
                return 0;
            }
        }
        /// <summary>
        /// CompareNumberVersion
        /// </summary>
        /// <param name="versionA"></param>
        /// <param name="versionB"></param>
        /// <param name="buildversionA"></param>
        /// <param name="buildversionB"></param>
        /// <returns>
        /// 1：A 大于B
        /// 0：AB相同或无法判断
        /// -1：A小于B
        /// </returns>
        public static int CompareNumberVersion(string versionA, string versionB, string buildversionA, string buildversionB)
        {
            int match = 0;
            try
            {
                // If either number version is missing, the result is 0 and the build strings are
                // never looked at.
                if (string.IsNullOrEmpty(versionA) || string.IsNullOrEmpty(versionB))
                {
                    return match;
                }
                // Mirror of the 18.0 rule in CompareVersion but with the opposite sign: 18.0 or
                // 18.0 RC on side A is newer than any B before 18.0, goes on to the normal compare
                // when B is 18.0, and ties with anything later.
                if (versionA.ToLower().Equals("18.0rc") || versionA.ToLower().Equals("18.0 rc") || versionA.ToLower().Equals("18.0"))
                {
                    string version18 = "18.0";
                    if (BuildVersionHelper.IntNumberVersion(versionB, version18) < 0)
                    {
                        return 1;
                    }
                    else if (BuildVersionHelper.IntNumberVersion(versionB, version18) > 0)
                    {
                        return 0;
                    }
                }
                // Cuts versionA at its first lowercase b, so "16.0 beta" becomes "16.0 " and
                // 16.0beta2 becomes 16.0; int.Parse accepts the trailing space. Only versionA is
                // cut, so a beta suffix on versionB makes its parse fail and sends the compare to
                // the catch.
                if (versionA.ToLower().Contains("beta")) //Version: 16.0 beta
                {
                    int num = versionA.IndexOf('b');
                    versionA = versionA.Remove(num, versionA.Length - num);
                }
                string[] versions = versionA.Split('.');
                string[] vs2 = versionB.Split('.');
                // A missing segment counts as 0, so 16 equals 16.0, and 16.1 beats 16.0.5 at the
                // second segment.
                for (int i = 0; i < Math.Max(versions.Length, vs2.Length); ++i)
                {
                    int v1 = i < versions.Length ? int.Parse(versions[i]) : 0;
                    int v2 = i < vs2.Length ? int.Parse(vs2[i]) : 0;
                    match = v1.CompareTo(v2);
                    if (match != 0)
                    { break; }
                }

                // The build strings are consulted only when the number versions tie completely.
                if (match == 0)
                {
                    // The number versions are not passed on, so CompareVersion's own 18.0 rule
                    // never runs from this call.
                    match = BuildVersionHelper.CompareVersion(buildversionA, buildversionB);
                }

                return match;
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(string.Format("CompareNumberVersion is error:{0}", ex));
                // Any failure, such as a segment that is not a plain integer (18.0rc leaves
                // "0rc"), is settled by the build strings alone, again without the 18.0 rule.
                match = BuildVersionHelper.CompareVersion(buildversionA, buildversionB);
                return match;
            }
        }

        /// <summary>
        /// Reorders firmwareInfos in place by Version. An entry goes to the beta group if its
        /// Version contains beta, else to rc if it contains rc, else to release; matching ignores
        /// case.
        /// </summary>
        public static void SortVersion(ref List<FirmwareInfo> firmwareInfos, bool isiOSUpgrade)
        {
            try
            {
                if (firmwareInfos == null || firmwareInfos.Count < 1)
                {
                    return;
                }
                List<FirmwareInfo> DataBatas_Cache = new List<FirmwareInfo>();
                List<FirmwareInfo> DataRc_Cache = new List<FirmwareInfo>();
                List<FirmwareInfo> DataRelease_Cache = new List<FirmwareInfo>();
                // The list is split up before it is cleared, so an exception here, such as a null
                // Version, is logged and leaves the list unchanged.
                foreach (var item in firmwareInfos)
                {
                    if (item.Version.ToLower().Contains("beta"))
                    {
                        DataBatas_Cache.Add(item);
                    }
                    else if (item.Version.ToLower().Contains("rc"))
                    {
                        DataRc_Cache.Add(item);
                    }
                    else
                    {
                        DataRelease_Cache.Add(item);
                    }
                }
                // The arguments are swapped to sort in descending order. Example: for 17.0 and
                // 16.4, sortIntNumberVersion(16.4, 17.0) gives -1, so 17.0 comes first. List.Sort
                // is not stable, so entries with equal versions may swap places.
                DataBatas_Cache.Sort((FirmwareInfo x, FirmwareInfo y)=> 
                {
                    return sortIntNumberVersion(y.Version, x.Version);
                });
                DataRc_Cache.Sort((FirmwareInfo x, FirmwareInfo y) =>
                {
                    return sortIntNumberVersion(y.Version, x.Version);
                });
                DataRelease_Cache.Sort((FirmwareInfo x, FirmwareInfo y) =>
                {
                    return sortIntNumberVersion(y.Version, x.Version);
                });

                firmwareInfos?.Clear();
                // For an upgrade the groups go beta, rc, release; otherwise release comes first
                // and beta last.
                if (isiOSUpgrade)
                {
                    //遵守长升短升规则
                    firmwareInfos.AddRange(DataBatas_Cache);
                    firmwareInfos.AddRange(DataRc_Cache);
                    firmwareInfos.AddRange(DataRelease_Cache);
                }
                else
                {
                    firmwareInfos.AddRange(DataRelease_Cache);
                    firmwareInfos.AddRange(DataRc_Cache);
                    firmwareInfos.AddRange(DataBatas_Cache);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(string.Format("SortVersion is error:{0}", ex));
            }
        }
        /// <summary>
        /// Strips a beta or rc tag so tagged versions compare as numbers. The tag is picked from
        /// versionA only, both strings are split on it ignoring case, empty pieces are dropped, and
        /// the rest are joined with dots for IntNumberVersion. Example: "16.0 beta 2" splits into
        /// "16.0 " and " 2", joins to "16.0 . 2" and compares as 16, 0, 2, so it ranks above "16.0
        /// beta" (16, 0). Within a SortVersion group both strings carry the same tag.
        /// </summary>
        private static int sortIntNumberVersion(string versionA, string versionB)
        {
            if (string.IsNullOrEmpty(versionA) || string.IsNullOrEmpty(versionB))
            {
                return 0;
            }
            string subStr = string.Empty;
            if (versionA.ToLower().Contains("beta"))
            {
                subStr = "beta";
            }
            else if (versionA.ToLower().Contains("rc"))
            {
                subStr = "rc";
            }
            string A = string.Empty;
            string B = string.Empty;
            if (subStr != string.Empty)
            {
                string[] versionAs = Regex.Split(versionA.Trim(' '), subStr, RegexOptions.IgnoreCase).Where(s => !string.IsNullOrEmpty(s)).ToArray();
                string[] versionBs = Regex.Split(versionB.Trim(' '), subStr, RegexOptions.IgnoreCase).Where(s => !string.IsNullOrEmpty(s)).ToArray();
                for (int i = 0; i < versionAs.Length; i++)
                {
                    if (i == 0)
                    {
                        A = A + versionAs[i];
                        continue;
                    }
                    A = A + "." + versionAs[i];
                }
                for (int i = 0; i < versionBs.Length; i++)
                {
                    if (i == 0)
                    {
                        B = B + versionBs[i];
                        continue;
                    }
                    B = B + "." + versionBs[i];
                }
                return IntNumberVersion(A, B);
            }
            else
            {
                return IntNumberVersion(versionA, versionB);
            }
        }
        /// <summary>
        /// Compares dotted integer versions segment by segment, counts missing segments as 0 and
        /// stops at the first difference. A null argument or a non-integer segment lands in the
        /// catch. The loop only reaches a failing parse while all earlier segments were equal, so
        /// that path returns 0.
        /// </summary>
        public static int IntNumberVersion(string versionA, string versionB)
        {
            int match = 0;
            try
            {
                string[] versions = versionA.Split('.');
                string[] vs2 = versionB.Split('.');
                for (int i = 0; i < Math.Max(versions.Length, vs2.Length); ++i)
                {
                    int v1 = i < versions.Length ? int.Parse(versions[i]) : 0;
                    int v2 = i < vs2.Length ? int.Parse(vs2[i]) : 0;
                    match = v1.CompareTo(v2);
                    if (match != 0)
                    {
                        break;
                    }

                }
                return match;
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(string.Format("IntNumberVersion is error: {0}", ex));
                return match;
            }
        }
    }
}
