/*
 * Stores key/value pairs as two parallel lists in which keys[i] belongs to values[i], so every add
 * and remove changes both lists at the same index. Lookups search the keys linearly.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class SerializedDictionary<TKey, TValue> {

	private List<TKey> keys = new List<TKey>();
	private List<TValue> values = new List<TValue>();

	public void Add(TKey key, TValue value) {
		// A duplicate key is logged and ignored; the existing value is not replaced.
		if (keys.Contains(key)) {
			UnityEngine.Debug.LogError("The dictionary already contains an entry with the specified key");
			return;
		}
		keys.Add(key);
		values.Add(value);
	}

	public void Remove(TKey key) {
		if (!keys.Contains(key)) {
			UnityEngine.Debug.LogError("No value was found for the given key");
			return;
		}
		int i = keys.IndexOf(key);
		keys.RemoveAt(i);
		values.RemoveAt(i);
	}

	public bool TryGetValue(TKey key, out TValue value) {
		// Lists of unequal length have lost their pairing, so both are emptied and the lookup
		// fails.
		if (keys.Count != values.Count) {
            keys.Clear();
            values.Clear();
            value = default(TValue);
			return false; // its invalid! 
		}

		if (!keys.Contains(key)) {
			value = default(TValue);
			return false;
		}
		int keyIndex = keys.IndexOf(key);
		value = values[keyIndex];
		return true;
	}

	public TValue GetValue(TKey key) {
        if (!keys.Contains(key))
        {
            // Unlike TryGetValue, a missing key throws.
            throw new System.ArgumentException("No value was found for the given key");
        }
        int keyIndex = keys.IndexOf(key);
        return values[keyIndex];
	}

    public void ChangeValue(TKey key, TValue value)
    {
        // A missing key is ignored here; the indexer setter adds new keys.
        if (keys.Contains(key))
        {
            int keyIndex = keys.IndexOf(key);
            values[keyIndex] = value;
        }
    }

	public IEnumerable<KeyValuePair<TKey, TValue>> GetEnumerator() {
		foreach (TKey key in keys) {
			// With unique keys, IndexOf returns the position of the current key.
			int index = keys.IndexOf(key);
			yield return new KeyValuePair<TKey, TValue>(key, values[index]);
		}
	}

	public void Clear() {
		keys.Clear();
		values.Clear();
	}

	public TValue this[TKey key] {
		get {
			return GetValue(key);
		}
		set {
			// Overwrites the value of an existing key, or else appends a new pair.
			for (int i = 0; i < keys.Count; i++) {
				if (keys[i].Equals(key)) {
					values[i] = value;
					return;
				}
			}
			Add(key, value);
		}
	}
}
