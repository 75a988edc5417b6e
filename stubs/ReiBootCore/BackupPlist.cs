// Stand-in for the native backup service's property lists (reiboot.core.backup): writes and reads
// the small XML plists of a backup folder (Info.plist, Manifest.plist). Values are strings, booleans,
// dates (UTC) and nested dictionaries; other elements are read as their text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace reiboot.core.backup
{
    /// <summary>
    /// Writes a dictionary as an XML property list and reads one back into nested dictionaries.
    /// Write recurses through WriteValue, turning nested dictionaries into dict elements, booleans
    /// into empty true or false elements, dates into UTC text and anything else, numbers included,
    /// into string elements, so a number written comes back as a string. Read gives null on any
    /// failure, and GetString and GetBool turn missing or wrongly typed values into empty text or
    /// false.
    /// </summary>
    public static class BackupPlist
    {
        private const string DateFormat = "yyyy-MM-dd'T'HH:mm:ss'Z'";

        public static void Write(string path, IDictionary<string, object> values)
        {
            var settings = new XmlWriterSettings
            {
                Indent = true,
                IndentChars = "\t",
                Encoding = new UTF8Encoding(false)
            };
            using (XmlWriter writer = XmlWriter.Create(path, settings))
            {
                writer.WriteStartDocument();
                writer.WriteDocType("plist", "-//Apple//DTD PLIST 1.0//EN", "http://www.apple.com/DTDs/PropertyList-1.0.dtd", null);
                writer.WriteStartElement("plist");
                writer.WriteAttributeString("version", "1.0");
                WriteValue(writer, values);
                writer.WriteEndElement();
                writer.WriteEndDocument();
            }
        }

        private static void WriteValue(XmlWriter writer, object value)
        {
            if (value is IDictionary<string, object> dictionary)
            {
                writer.WriteStartElement("dict");
                foreach (var pair in dictionary)
                {
                    writer.WriteElementString("key", pair.Key);
                    WriteValue(writer, pair.Value);
                }
                writer.WriteEndElement();
            }
            else if (value is bool flag)
            {
                writer.WriteStartElement(flag ? "true" : "false");
                writer.WriteEndElement();
            }
            else if (value is DateTime date)
            {
                writer.WriteElementString("date", date.ToUniversalTime().ToString(DateFormat, CultureInfo.InvariantCulture));
            }
            else
            {
                writer.WriteElementString("string", Convert.ToString(value ?? string.Empty, CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// The root dictionary of the plist; null when the file is missing or is no XML plist.
        /// </summary>
        public static Dictionary<string, object> Read(string path)
        {
            try
            {
                if (!File.Exists(path))
                {
                    return null;
                }
                var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
                using (XmlReader reader = XmlReader.Create(path, settings))
                {
                    XElement root = XDocument.Load(reader).Root;
                    XElement dict = root == null ? null : root.Element("dict");
                    return dict == null ? null : ReadValue(dict) as Dictionary<string, object>;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static object ReadValue(XElement element)
        {
            switch (element.Name.LocalName)
            {
                case "dict":
                    var values = new Dictionary<string, object>();
                    string key = null;
                    foreach (XElement child in element.Elements())
                    {
                        if (child.Name.LocalName == "key")
                        {
                            key = child.Value;
                        }
                        else if (key != null)
                        {
                            values[key] = ReadValue(child);
                            key = null;
                        }
                    }
                    return values;
                case "true":
                    return true;
                case "false":
                    return false;
                case "date":
                    DateTime date;
                    return DateTime.TryParse(element.Value, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out date)
                        ? (object)date
                        : element.Value;
                default:
                    return element.Value;
            }
        }

        public static string GetString(IDictionary<string, object> values, string key)
        {
            object value;
            return values != null && values.TryGetValue(key, out value) && value != null ? Convert.ToString(value, CultureInfo.InvariantCulture) : string.Empty;
        }

        public static bool GetBool(IDictionary<string, object> values, string key)
        {
            object value;
            return values != null && values.TryGetValue(key, out value) && value is bool && (bool)value;
        }
    }
}
