// Stand-in for the maker's TS.Common property lists: the nodes of a parsed plist.
using System;
using System.Collections;
using System.Collections.Generic;
using Claunia.PropertyList;

namespace TS.Common.PList.Nodes
{
    public abstract class PNode
    {
    }

    /// <summary>
    /// A dict: its entries in the order of the file.
    /// </summary>
    public class DictionaryNode : PNode, IEnumerable<KeyValuePair<string, PNode>>
    {
        private readonly List<KeyValuePair<string, PNode>> _pairs;

        private readonly Dictionary<string, PNode> _values = new Dictionary<string, PNode>();

        internal DictionaryNode(List<KeyValuePair<string, PNode>> pairs)
        {
            _pairs = pairs;
            foreach (var pair in pairs)
            {
                _values[pair.Key] = pair.Value;
            }
        }

        /// <summary>
        /// The value of the key; null when the dict has no such key.
        /// </summary>
        public PNode this[string key]
        {
            get { return _values.TryGetValue(key, out PNode value) ? value : null; }
        }

        public bool ContainsKey(string key)
        {
            return _values.ContainsKey(key);
        }

        public bool TryGetValue(string key, out PNode value)
        {
            return _values.TryGetValue(key, out value);
        }

        public IEnumerator<KeyValuePair<string, PNode>> GetEnumerator()
        {
            return _pairs.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class ArrayNode : PNode, IEnumerable<PNode>
    {
        private readonly List<PNode> _items;

        internal ArrayNode(List<PNode> items)
        {
            _items = items;
        }

        public IEnumerator<PNode> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class StringNode : PNode
    {
        internal StringNode(string value)
        {
            Value = value;
        }

        public string Value { get; }
    }

    public class DateNode : PNode
    {
        internal DateNode(DateTime value)
        {
            Value = value;
        }

        public DateTime Value { get; }
    }

    public class BooleanNode : PNode
    {
        internal BooleanNode(bool value)
        {
            Value = value;
        }

        public bool Value { get; }
    }

    /// <summary>
    /// Any other value (number, data, uid), kept as plist-cil read it.
    /// </summary>
    internal class ValueNode : PNode
    {
        internal ValueNode(NSObject value)
        {
            Value = value;
        }

        public NSObject Value { get; }
    }
}
