/*
 * Wraps an IDictionary and exposes only lookups; every call reads the wrapped dictionary directly,
 * so changes made through the original reference show up here.
 */
using System.Collections.Generic;

namespace QuavoTo
{
	/// <summary>
	/// 渡された辞書をコピーせずに読むだけのビュー（後から追加されたキーも見える）
	/// </summary>
	public class ReadOnlyDictionary<TKey, TValue>
	{
		readonly IDictionary<TKey, TValue> m_Dictionary;

		public ReadOnlyDictionary(IDictionary<TKey, TValue> dictionary)
		{
			m_Dictionary = dictionary;
		}

		public TValue this[TKey key] { get { return m_Dictionary[key]; } }

		public bool ContainsKey(TKey key)
		{
			return m_Dictionary.ContainsKey(key);
		}

		public TValue GetValueOrDefault(TKey key)
		{
			TValue value;
			// A missing key returns default(TValue), such as null or 0, instead of a value.
			return m_Dictionary.TryGetValue(key, out value) ? value : default(TValue);
		}
	}
}
