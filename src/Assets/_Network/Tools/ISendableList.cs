/*
 * Byte-indexed list whose state is a byte-keyed dictionary that is exposed for sending and applied
 * through UpdateProperties. Because Count is a byte, it can report at most 255.
 */
using System.Collections.Generic;

namespace Assets._Network.Tools {
	public interface ISendableList<T> where T : class
	{
		void Add(T value);
		void Clear();
		byte Count { get;}
		void RemoveAt(byte i);
		T this[byte index] { get; }
		void UpdateProperties(Dictionary<byte, object> properties);
		Dictionary<byte, object> InternalDictionary { get; }
	}
}
