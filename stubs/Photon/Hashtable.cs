// Stand-in for ExitGames.Client.Photon.Hashtable (Photon client library): a Dictionary<object, object> whose indexer answers null for a missing key.
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace ExitGames.Client.Photon
{
    public class Hashtable : Dictionary<object, object>
    {
        public Hashtable()
        {
        }

        public Hashtable(int x) : base(x)
        {
        }

        public new object this[object key]
        {
            get
            {
                object value;
                TryGetValue(key, out value);
                return value;
            }
            set
            {
                base[key] = value;
            }
        }

        public new IEnumerator<DictionaryEntry> GetEnumerator()
        {
            return new DictionaryEntryEnumerator(((IDictionary)this).GetEnumerator());
        }

        public bool Contains(object key)
        {
            return ContainsKey(key);
        }

        public object Clone()
        {
            // This stub's Clone gives a Hashtable. Photon's Hashtable.Clone returns a new
            // Dictionary<object, object>, so a cast of its result to Hashtable fails there but not
            // here.
            return CloneAsHashtable();
        }

        public Hashtable CloneAsHashtable()
        {
            Hashtable copy = new Hashtable(Count);
            foreach (KeyValuePair<object, object> pair in (Dictionary<object, object>)this)
            {
                copy.Add(pair.Key, pair.Value);
            }
            return copy;
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("{");
            bool first = true;
            foreach (KeyValuePair<object, object> pair in (Dictionary<object, object>)this)
            {
                if (!first)
                {
                    sb.Append(", ");
                }
                first = false;
                sb.Append("(").Append(pair.Key == null ? "null" : pair.Key.GetType().Name).Append(")").Append(pair.Key);
                sb.Append("=(").Append(pair.Value == null ? "null" : pair.Value.GetType().Name).Append(")").Append(pair.Value);
            }
            sb.Append("}");
            return sb.ToString();
        }
    }

    public class DictionaryEntryEnumerator : IEnumerator<DictionaryEntry>
    {
        private readonly IDictionaryEnumerator enumerator;

        public DictionaryEntryEnumerator(IDictionaryEnumerator original)
        {
            enumerator = original;
        }

        public bool MoveNext()
        {
            return enumerator.MoveNext();
        }

        public void Reset()
        {
            enumerator.Reset();
        }

        object IEnumerator.Current
        {
            get { return enumerator.Current; }
        }

        public DictionaryEntry Current
        {
            get { return (DictionaryEntry)enumerator.Current; }
        }

        public object Key
        {
            get { return enumerator.Key; }
        }

        public object Value
        {
            get { return enumerator.Value; }
        }

        public void Dispose()
        {
        }
    }
}
