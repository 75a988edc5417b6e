/*
 * Reads an IPSW archive's BuildManifest.plist with SevenZip when constructed and keeps its
 * ProductVersion and SupportedProductTypes. IsValid is false when the file is missing or any step
 * of opening, extracting or parsing throws.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using TS.Common.PList;
using TS.Common.PList.Nodes;
using TS.Common.SevenZip;

namespace ReiBoot.Manager
{
    class ipswInfoManager
    {
        internal ipswInfoManager(string name)
        {
            _fn = name;
            AnalysisInfo();
        }

        public bool IsValid
        {
            get { return _isValid; }
            protected set { _isValid = value; }
        }

        public System.Version FirmwareVersion
        {
            get { return _firmwareVersion; }
            protected set { _firmwareVersion = value; }
        }

        public ReadOnlyCollection<string> ProductTypes => _productTypes.AsReadOnly();

        protected void AnalysisInfo()
        {
            if (!File.Exists(_fn))
            {
                IsValid = false;
                return;
            }

            try
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    // The native library path must be set before the extractor is created; it
                    // points to 7z.dll in the app's 7z folder.
                    SevenZipBase.SetLibraryPath(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "7z", "7z.dll"));
                    SevenZipExtractor extractor = new SevenZipExtractor(_fn);
                    foreach (var s in extractor.ArchiveFileNames)
                    {
                        // The name must match exactly and is case-sensitive, so only a root-level
                        // entry qualifies; if none matches, the plist is parsed from an empty
                        // stream and any exception there marks the file invalid.
                        if (s == "BuildManifest.plist")
                        {
                            extractor.ExtractFile(s, ms);
                            // The stream is rewound so PList.Load reads from the start of the
                            // extracted data.
                            ms.Position = 0;
                            break;
                        }
                    }
                    DictionaryNode root = (DictionaryNode) PList.Load(ms);
                    // A non-string value is skipped; a version such as "17.1.1" parses, while a
                    // malformed one throws and marks the file invalid.
                    if (root["ProductVersion"] is StringNode versionNode)
                    {
                        var s = versionNode.Value;
                        FirmwareVersion = new System.Version(s);
                    }

                    if (root["SupportedProductTypes"] is ArrayNode array)
                    {
                        // The list is replaced only when the array is present; otherwise the empty
                        // default remains, and non-string entries are skipped.
                        _productTypes = new List<string>();
                        foreach (var pNode in array)
                        {
                            if (pNode is StringNode pStrNode)
                            {
                                _productTypes.Add(pStrNode.Value);
                            }
                        }
                    }
                    // Valid is set even when either key was absent, so FirmwareVersion can stay
                    // null while IsValid is true.
                    IsValid = true;
                }
            }
            catch (System.Exception)
            {
                IsValid = false;
            }
        }

        protected bool _isAnalysised;
        protected System.Version _firmwareVersion;
        protected List<string> _productTypes = new List<string>();
        protected string _fn = string.Empty;
        protected bool _isValid = true;
    }
}
