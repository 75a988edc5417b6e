/*
 * Reads the metadata of one backup folder from its property-list files into private fields and
 * exposes each field through a getter. Parse clears every field and stores the folder path. It
 * then reads Manifest.plist, falling back to Snapshot/Manifest.plist, and afterwards Info.plist.
 * Both write into the same fields, so when both carry a date, the Info.plist value wins. Only the
 * manifest result decides what Parse returns. One instance holds one backup at a time, and size is
 * filled on demand by UpdateBackupSize rather than by parsing.
 */
using System;
using System.IO;
using TS.Common.Helper;
using TS.Common.PList;
using TS.Common.PList.Nodes;

namespace ReiBoot.Helper
{
    public class BackupInfoHelper
    {
        /// <summary>
        /// Folder of the backup being read; both plist readers resolve their files relative to it.
        /// </summary>
        private string m_Path = "";
        private string m_Version = "";
        private string m_Name = "";
        private string m_Display = "";
        /// <summary>
        /// Stays at default(DateTime) when neither plist supplies a date.
        /// </summary>
        private DateTime m_Date;
        private string m_Phone = "";
        private string m_ProductType = "";
        private string m_ProductVersion = "";
        private string m_SerialNumber = "";
        private string m_uuid = "";
        private long m_Size;
        /// <summary>
        /// Stays UInt32.MaxValue unless ParseInfoPlist finds an Options string that parses as an
        /// unsigned 32-bit number.
        /// </summary>
        private UInt32 m_Options = UInt32.MaxValue;
        private bool m_IsEncrypted = false;
        private bool m_IsCustomized = false;

        public BackupInfoHelper()
        {
            Reset();
        }

        /// <summary>
        /// Parse calls this first, so values from a previously parsed folder never carry over into
        /// the next one.
        /// </summary>
        public void Reset()
        {
            m_Path = "";
            m_Version = "";
            m_Name = "";
            m_Display = "";
            m_Phone = "";
            m_ProductType = "";
            m_ProductVersion = "";
            m_SerialNumber = "";
            m_uuid = "";
            m_Date = new DateTime();
            m_Size = 0;
            m_Options = UInt32.MaxValue;
            m_IsEncrypted = false;
            m_IsCustomized = false;
        }

        /// <summary>
        /// A null or empty path returns false and leaves the current fields untouched. Otherwise
        /// the result is only the manifest outcome: true once a Lockdown dictionary was found.
        /// Info.plist is read either way, and its result is ignored.
        /// </summary>
        public bool Parse(string localPath)
        {
            if (string.IsNullOrEmpty(localPath))
            {
                return false;
            }
            Reset();
            m_Path = localPath;
            var result = ParseManifestPlist();
            ParseInfoPlist();
            return result;
        }

        public string GetPath()
        {
            return m_Path;
        }

        public string GetVersion()
        {
            return m_Version;
        }

        public string GetName()
        {
            return m_Name;
        }

        public string GetDisplay()
        {
            return m_Display;
        }

        public DateTime GetDate()
        {
            return m_Date;
        }

        public string GetPhone()
        {
            return m_Phone;
        }

        public string GetProductType()
        {
            return m_ProductType;
        }

        public string GetProductVersion()
        {
            return m_ProductVersion;
        }

        public string GetSerial()
        {
            return m_SerialNumber;
        }

        public string GetUuid()
        {
            return m_uuid;
        }

        public bool IsEncrypted()
        {
            return m_IsEncrypted;
        }

        public bool IsCustomized()
        {
            return m_IsCustomized;
        }

        public UInt32 GetOptions()
        {
            return m_Options;
        }

        /// <summary>
        /// A positive size is kept as is; Reset or Parse sets it back to zero so the next call
        /// recomputes it, and a folder measured as 0 is measured again on every call. Always
        /// returns true.
        /// </summary>
        public bool UpdateBackupSize()
        {
            if (m_Size <= 0)
            {
                m_Size = DiskHelper.GetFolderSize(m_Path);
            }
            return true;
        }

        public long GetSize()
        {
            return m_Size;
        }

        /// <summary>
        /// Called on its own, it relies on m_Path from Parse and overwrites only the fields it
        /// finds.
        /// </summary>
        public bool ParseManifestPlist()
        {
            FileStream fileStream = null;

            bool retVal = false;

            string file = Path.Combine(m_Path, "Manifest.plist");
            // The folder root is tried first, then the Snapshot subfolder; if neither file exists,
            // the method returns false without reading anything.
            if (!File.Exists(file))
                file = Path.Combine(m_Path, "Snapshot", "Manifest.plist");

            if (File.Exists(file))
            {
                DictionaryNode rootNode = null;
                // Open and parse errors, including a root that is not a dictionary (which fails
                // the cast inside the try), leave rootNode null and so give false. ReadWrite
                // sharing lets the file open while another process has it open for writing.
                try
                {
                    fileStream = new FileStream(file,
                                                FileMode.Open,
                                                FileAccess.Read,
                                                FileShare.ReadWrite);

                    rootNode = (DictionaryNode)PList.Load(fileStream);
                }
                catch (Exception)
                {
                }

                if (rootNode != null)
                {
                    //Date
                    PNode itemNode;
                    // Each key is used only when present and non-null. The casts here sit outside
                    // the try, so a value of a different plist type throws out of this method, and
                    // out of Parse.
                    if (rootNode.TryGetValue("Date", out itemNode) && itemNode != null)
                    {
                        DateNode dateNode = (DateNode)itemNode;
                        m_Date = dateNode.Value;
                    }

                    //IsEncrypted
                    if (rootNode.TryGetValue("IsEncrypted", out itemNode) && itemNode != null)
                    {
                        BooleanNode isEncryptedNode = (BooleanNode)itemNode;
                        if (isEncryptedNode != null)
                        {
                            m_IsEncrypted = isEncryptedNode.Value;
                        }
                    }

                    //Lockdown
                    if (rootNode.TryGetValue("Lockdown", out itemNode) && itemNode != null)
                    {
                        DictionaryNode lockDownNode = (DictionaryNode)itemNode;

                        // BuildVersion
                        if (lockDownNode.TryGetValue("BuildVersion", out itemNode) && itemNode != null)
                        {
                            StringNode buildVersionNode = (StringNode)itemNode;
                            m_Version = buildVersionNode.Value;
                        }

                        // DeviceName
                        if (lockDownNode.TryGetValue("DeviceName", out itemNode) && itemNode != null)
                        {
                            StringNode deviceNameNode = (StringNode)itemNode;
                            m_Name = deviceNameNode.Value;
                            // The device name fills both the name and the display text.
                            m_Display = deviceNameNode.Value;
                        }

                        // ProductType
                        if (lockDownNode.TryGetValue("ProductType", out itemNode) && itemNode != null)
                        {
                            StringNode productTypeNode = (StringNode)itemNode;
                            m_ProductType = productTypeNode.Value;
                        }

                        // ProductVersion
                        if (lockDownNode.TryGetValue("ProductVersion", out itemNode) && itemNode != null)
                        {
                            StringNode productVersionNode = (StringNode)itemNode;
                            m_ProductVersion = productVersionNode.Value;
                        }

                        // SerialNumber
                        if (lockDownNode.TryGetValue("SerialNumber", out itemNode) && itemNode != null)
                        {
                            StringNode serialNumberNode = (StringNode)itemNode;
                            m_SerialNumber = serialNumberNode.Value;
                        }

                        // UniqueDeviceID
                        if (lockDownNode.TryGetValue("UniqueDeviceID", out itemNode) && itemNode != null)
                        {
                            StringNode uniqueDeviceIDNode = (StringNode)itemNode;
                            m_uuid = uniqueDeviceIDNode.Value;

                        }
                        // Success means a Lockdown dictionary existed, whether or not any of its
                        // keys were found. A manifest without Lockdown gives false even though
                        // Date and IsEncrypted may have been read.
                        retVal = true;
                    }
                }
            }
            if (fileStream != null)
            {
                fileStream.Dispose();
                fileStream = null;
            }
            return retVal;
        }

        public bool ParseInfoPlist()
        {
            FileStream fileStream = null;
            bool retVal = false;

            // Info.plist is looked for only in the folder root, not under Snapshot.
            string file = Path.Combine(m_Path, "Info.plist");
            if (File.Exists(file))
            {
                DictionaryNode rootNode = null;

                try
                {
                    fileStream = new FileStream(file,
                                                FileMode.Open,
                                                FileAccess.Read,
                                                FileShare.ReadWrite);
                    rootNode = (DictionaryNode)PList.Load(fileStream);
                }
                catch (Exception)
                {
                }

                if (rootNode != null)
                {
                    PNode itemNode;

                    // Last Backup Date
                    if (rootNode.TryGetValue("Last Backup Date", out itemNode) && itemNode != null)
                    {
                        // This overwrites the date taken from the manifest, because Parse runs
                        // this method second.
                        DateNode lastBackupDateNode = (DateNode)itemNode;
                        m_Date = lastBackupDateNode.Value;
                    }

                    // IsCustomized
                    if (rootNode.TryGetValue("IsCustomized", out itemNode) && itemNode != null)
                    {
                        BooleanNode custNode = (BooleanNode)itemNode;
                        if (custNode != null)
                        {
                            m_IsCustomized = custNode.Value;
                        }
                    }

                    // Options
                    if (rootNode.TryGetValue("Options", out itemNode) && itemNode != null)
                    {
                        // Options arrives as a string holding a number; e.g. "3" sets 3, while
                        // "abc" or "-1" keeps the previous value, which is UInt32.MaxValue after
                        // Reset.
                        StringNode optNode = (StringNode)itemNode;
                        if (optNode != null)
                        {
                            UInt32 valInt = 0;
                            if (UInt32.TryParse(optNode.Value, out valInt))
                            {
                                m_Options = valInt;
                            }
                        }
                    }
                    // True as soon as the root dictionary loaded, even when none of the three keys
                    // was present.
                    retVal = true;
                }
            }
            if (fileStream != null)
            {
                fileStream.Dispose();
                fileStream = null;
            }
            return retVal;
        }
    }
}
