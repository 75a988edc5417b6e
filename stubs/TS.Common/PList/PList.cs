// Stand-in for the maker's TS.Common property lists: reads an XML, binary or ASCII plist with
// plist-cil into the node tree of TS.Common.PList.Nodes.
using System;
using System.Collections.Generic;
using System.IO;
using Claunia.PropertyList;
using TS.Common.PList.Nodes;

namespace TS.Common.PList
{
    public static class PList
    {
        /// <summary>
        /// Reads the whole plist in the stream, from its start when the stream can seek.
        /// </summary>
        public static PNode Load(Stream stream)
        {
            if (stream.CanSeek)
            {
                stream.Position = 0;
            }
            using (MemoryStream buffer = new MemoryStream())
            {
                stream.CopyTo(buffer);
                return ToNode(PropertyListParser.Parse(buffer.ToArray()));
            }
        }

        private static PNode ToNode(NSObject value)
        {
            switch (value)
            {
                case NSDictionary dictionary:
                    var pairs = new List<KeyValuePair<string, PNode>>();
                    foreach (KeyValuePair<string, NSObject> pair in dictionary)
                    {
                        pairs.Add(new KeyValuePair<string, PNode>(pair.Key, ToNode(pair.Value)));
                    }
                    return new DictionaryNode(pairs);
                case NSArray array:
                    var items = new List<PNode>();
                    foreach (NSObject item in array)
                    {
                        items.Add(ToNode(item));
                    }
                    return new ArrayNode(items);
                case NSString text:
                    return new StringNode(text.Content);
                case NSDate date:
                    return new DateNode(date.Date);
                case NSNumber number when number.isBoolean():
                    return new BooleanNode(number.ToBool());
                case null:
                    return null;
                default:
                    return new ValueNode(value);
            }
        }
    }
}
