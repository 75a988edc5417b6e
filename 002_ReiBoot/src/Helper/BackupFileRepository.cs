/*
 * Keeps backup records as a JSON array in one file on disk and offers add, update, delete, search
 * and newest-by-date lookups over it. The constructor settles the file path once. It reuses the
 * path saved in app config unless that path's drive is missing, removable, or cannot be checked
 * without an exception. Otherwise it builds a new path on the location that DiskHelper reports as
 * having the most free space, and saves that path back to config. Every public operation rereads
 * the whole file through GetAllCached, and each change rewrites the whole file through SaveAll, so
 * nothing is held in memory between calls.
 */
using Newtonsoft.Json;
using ReiBoot.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TS.Common.Helper;

namespace ReiBoot.Helper
{
    public class BackupFileRepository
    {
        /// <summary>
        /// Set only by the constructor; it stays empty if the constructor throws before assigning
        /// it.
        /// </summary>
        private readonly string _jsonFilePath = string.Empty;

        /// <summary>
        /// The argument is only a file name or relative path, joined onto a newly chosen folder;
        /// when a usable saved path comes from config, the argument is ignored. Exceptions during
        /// setup are logged and swallowed.
        /// </summary>
        public BackupFileRepository(string jsonFilePath = "TS_backups.json")
        {
            try
            {
                string lastsavepath = ConfigHelper.GetAppConfig("backup_json_lastSavePath");

                if (!string.IsNullOrEmpty(lastsavepath))
                {
                    try
                    {
                        // The root of the saved path is checked first: a drive letter that no
                        // longer exists, such as an unplugged disk, forces a new location.
                        string driveRoot = DiskHelper.GetPathRoot(lastsavepath, true);
                        if (!Directory.Exists(driveRoot))
                        {
                            // 驱动器不存在，必须重新建库
                            lastsavepath = string.Empty;
                        }
                        else
                        {
                            // 排除可移除驱动器
                            DriveInfo driveInfo = new DriveInfo(driveRoot);
                            // A removable drive is refused even when present, so the record file
                            // lives on a fixed drive.
                            if (driveInfo.DriveType == DriveType.Removable)
                            {
                                lastsavepath = string.Empty;
                            }
                        }
                    }
                    catch
                    {
                        // Any failure while inspecting the drive, such as a malformed path string,
                        // is treated like an unusable drive.
                        lastsavepath = string.Empty;
                    }
                }

                // 每次都检查上次保存的库地址是否可用，如果不可用需要初始化新的地址
                if (string.IsNullOrEmpty(lastsavepath))
                {
                    // The Brand setting names a subfolder; when it is empty, a fixed default name
                    // is used instead.
                    string lastsavebrand = ConfigHelper.GetAppConfig("Brand");
                    if (string.IsNullOrEmpty(lastsavebrand))
                    {
                        lastsavebrand = "Peldabex";
                    }

                    // The result is <chosen location>/<brand>/TS_BackupFile/<jsonFilePath>; e.g.
                    // if the chosen location is D:\ and the brand is X, the default argument gives
                    // D:\X\TS_BackupFile\TS_backups.json.
                    jsonFilePath = Path.Combine(Path.Combine(DiskHelper.GetHardDiskLargestFreeSpace(false), lastsavebrand, "TS_BackupFile"), jsonFilePath);
                    _jsonFilePath = jsonFilePath;

                    string directory = Path.GetDirectoryName(_jsonFilePath);
                    if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
                    {
                        Directory.CreateDirectory(directory);
                    }

                    // A new file is seeded with an empty JSON array, so GetAllCached deserializes
                    // it to an empty list instead of failing on a missing file.
                    if (!File.Exists(_jsonFilePath))
                    {
                        File.WriteAllText(_jsonFilePath, "[]");
                    }
                    // Saving the path makes later constructions, including in later runs, reuse
                    // this file as long as its drive stays present and fixed.
                    ConfigHelper.SaveConfig("backup_json_lastSavePath", _jsonFilePath);
                }
                else
                {
                    // 使用配置文件中指定的保存地址
                    _jsonFilePath = lastsavepath;
                    // A file deleted since (with its folder) is made anew; else no backup could be recorded again.
                    if (!File.Exists(_jsonFilePath))
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(_jsonFilePath));
                        File.WriteAllText(_jsonFilePath, "[]");
                    }
                }
            }
            catch (Exception e)
            {
                // Errors are only logged; the object stays usable with whatever _jsonFilePath had
                // been set.
                LogHelper.WriteLog(string.Format("BackupFileRepository init is error:{0}", e));
            }
        }

        // 获取所有备份（从文件读取）
        public List<BackupFileInfo> GetAllCached()
        {
            try
            {
                // Reads and deserializes the whole file on each call, and a literal null in the
                // file gives an empty list. Only JsonException is caught here, so a missing or
                // locked file throws to the caller; DeleteBackups and SearchBackups let that
                // through, while the other public methods catch it.
                return JsonConvert.DeserializeObject<List<BackupFileInfo>>(File.ReadAllText(_jsonFilePath)) ?? new List<BackupFileInfo>();
            }
            catch (JsonException)
            {
                // Handle specific JSON parsing or syntax error
                // Ensure the file is reset
                File.WriteAllText(_jsonFilePath, "[]");
                // Malformed content is overwritten with an empty array, so every record that was
                // in the file is gone from then on.
                return new List<BackupFileInfo>();
            }
        }

       
        private void SaveAll(List<BackupFileInfo> backups)
        {
            try
            {
                var settings = new JsonSerializerSettings
                {
                    Formatting = Formatting.Indented,
                    ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
                    StringEscapeHandling = StringEscapeHandling.EscapeNonAscii
                };
                File.WriteAllText(_jsonFilePath, JsonConvert.SerializeObject(backups, settings));
            }
            catch (Exception e)
            {
                LogHelper.WriteLog(string.Format("BackupFileRepository SaveAll is error:{0}", e));
            }
        }


        public bool AddBackup(BackupFileInfo backup)
        {
            try
            {
                var backups = GetAllCached();
                // A duplicate is a record with the same Uuid and the same Path ignoring case; e.g.
                // an existing (A, C:\B) blocks adding (A, c:\b). UpdateBackup uses the same key.
                if (!backups.Any(b => b.Uuid == backup.Uuid && b.Path.Equals(backup.Path, StringComparison.OrdinalIgnoreCase)))
                {
                    backups.Add(backup);
                    SaveAll(backups);
                    return true;
                }
            }
            catch (Exception)
            {
                
            }
            // False covers both a duplicate and any exception while reading the file.
            return false;
        }

        /// <summary>
        /// Removes every record the predicate matches and returns how many went; e.g. 5 records
        /// with 2 matches writes back 3 and returns 2. The file is rewritten only when at least one
        /// record was removed.
        /// </summary>
        public int DeleteBackups(Func<BackupFileInfo, bool> matchCondition)
        {
            var backups = GetAllCached();
            var originalCount = backups.Count;
            backups.RemoveAll(b => matchCondition(b));
            if (originalCount != backups.Count)
            {
                SaveAll(backups);
            }
            return originalCount - backups.Count; // 返回删除的数量
        }

        /// <summary>
        /// Unlike DeleteBackups, removes only the first match in file order and reports found or
        /// not found instead of a count.
        /// </summary>
        public bool DeleteSingleBackup(Func<BackupFileInfo, bool> matchCondition)
        {
            try
            {
                var backups = GetAllCached();
                var backupToRemove = backups.FirstOrDefault(matchCondition);
                if (backupToRemove != null)
                {
                    backups.Remove(backupToRemove);
                    SaveAll(backups);
                    return true;
                }
            }
            catch (Exception)
            {
                
            }
            return false;
        }

        public bool UpdateBackup(BackupFileInfo updatedBackup)
        {
            try
            {
                var backups = GetAllCached();
                // Records are found by the same Uuid plus case-insensitive Path key as AddBackup;
                // with no match, nothing is added and the result is false.
                var index = backups.FindIndex(b => b.Uuid == updatedBackup.Uuid && b.Path.Equals(updatedBackup.Path, StringComparison.OrdinalIgnoreCase));
                if (index >= 0)
                {
                    //有些信息在其他地方加密解密了，覆盖有问题
                    updatedBackup.Date = backups[index].Date;
                    // The stored Date is copied onto the caller's object before it replaces the
                    // record, so an update never changes a record's date, and the caller's own
                    // object is changed too.
                    backups[index] = updatedBackup;

                    SaveAll(backups);
                    return true;
                }
            }
            catch (Exception)
            {
                
            }
            return false;
        }

        public IEnumerable<BackupFileInfo> SearchBackups(Func<BackupFileInfo, bool> searchPredicate)
        {
            // ToList runs the filter at once, so the result is a fixed list that later file
            // changes do not affect.
            return GetAllCached().Where(searchPredicate).ToList();
        }

        public bool BackupExists(Func<BackupFileInfo, bool> matchCondition)
        {
            try
            {
                var backups = GetAllCached();
                // A read failure is reported as false, the same as no match.
                return backups.Any(matchCondition);
            }
            catch (Exception)
            {
                
            }
            return false;
        }

        /// <summary>
        /// 返回副本数据是为了不影响原始缓存
        /// </summary>
        /// <returns></returns>
        public List<BackupFileInfo> GetAllBackups()
        {
            try
            {
                // GetAllCached already builds a new list from the file on each call; ToList adds a
                // second list holding the same record objects.
                return GetAllCached().ToList(); // 返回副本
            }
            catch (Exception)
            {
            }
            // Any read failure yields an empty list rather than an exception.
            return new List<BackupFileInfo>();
        }

        public BackupFileInfo GetLatestBackup(Func<BackupFileInfo, bool> matchCondition)
        {
            try
            {
                var backups = GetAllCached().Where(matchCondition).ToList();
                if (!backups.Any())
                {
                    return null;
                }
                // Pairs each match with its parsed Date, drops records whose Date does not parse,
                // and takes the newest. E.g. of three matches where one Date is unparsable text,
                // the later of the other two is returned. If no match has a parsable date, the
                // result is null, the same as no match.
                var latestBackup = backups.Select(b => new
                {
                    Backup = b,
                    ParsedDate = ParseDateSafe(b.Date)
                }).Where(x => x.ParsedDate != null)
                      .OrderByDescending(x => x.ParsedDate)
                      .Select(x => x.Backup)
                      .FirstOrDefault();
                return latestBackup;
            }
            catch (Exception e)
            {
                LogHelper.WriteLog(string.Format("GetLatestBackup error: {0}", e));
                return null;
            }
        }

        /// <summary>
        /// 安全的日期解析方法
        /// </summary>
        private DateTime? ParseDateSafe(string dateString)
        {
            // Null, empty or whitespace dates count as unparsable, so GetLatestBackup skips them.
            if (string.IsNullOrWhiteSpace(dateString))
            {
                return null;
            }
            // 尝试多种常见的日期格式
            string[] formats =
            {
                "yyyy-MM-dd HH:mm:ss",
                "yyyy/MM/dd HH:mm:ss",
                "yyyyMMddHHmmss",
                "yyyy-MM-dd",
                "yyyy/MM/dd"
            };
            // 先尝试精确匹配多种格式
            if (DateTime.TryParseExact(dateString, formats, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateTime result))
            {
                // The exact formats use the invariant culture and no style flags, so stray leading
                // or trailing spaces make them fail and fall through to the looser parse below.
                return result;
            }
            // 如果精确匹配失败，再尝试一般解析
            if (DateTime.TryParse(dateString, out result))
            {
                // The fallback parse uses the current culture, so the same string can give another
                // date, or none, under other regional settings.
                return result;
            }
            return null;
        }
    }
}
