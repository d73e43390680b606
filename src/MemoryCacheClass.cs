/*
 * Keeps a reference-counted cache of values by key, with a soft size limit measured as the sum of
 * entry sizes. Each hit through GetWithCache or GetCache adds a reference, and Unload removes one
 * by finding the value's key. An entry that reaches zero references is destroyed at once if the
 * cache is at its limit. Otherwise it stays until a later SetCache reaches the limit and sweeps
 * all such entries. Removal runs the destroy callback when one is given.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

class MemoryCacheClass<T> {
	private class CacheItem
	{
		public T item;
		private int refrence;
		public int size;
		
		public CacheItem()
		{
		}
		
		public int RefCount {
			get { return refrence; }
		}
		
		public int Ref()
		{
			return ++refrence;
		}
		
		public int Unref()
		{
			return --refrence;
		}
	}
	
	private readonly CacheItem defaultItem = new CacheItem();
	private int currentSize = 0;
	private int limitSize = 30;	// キャラ画像の最大数
	private Dictionary<string, CacheItem> dict = new Dictionary<string, CacheItem>();
	/// <summary>
	/// Set when any entry falls to zero references; it gates the sweep in SetCache.
	/// </summary>
	private bool isExistNonRefObject = false;
	
	private Action<T> destoryFunc;

	public MemoryCacheClass(int size, Action<T> destroy)
	{
		limitSize = size;
		destoryFunc = destroy;
	}

	public T GetWithCache(string key, Func<T> createFunction, bool canStoreCache = true, int addSize = 1)
	{
		CacheItem temp;
		bool isExixtKey = dict.TryGetValue(key, out temp);
		if (isExixtKey) {
			temp.Ref();
			return temp.item;
		} else {
			// キャッシュがないので作る。
			T val = createFunction();
			SetCache(key, val, canStoreCache, addSize);
			return val;
		}
	}

	public bool GetCache(string key, out T cache)
	{
		if (key != null) {
			CacheItem cacheItem;
			bool isExixtKey = dict.TryGetValue(key, out cacheItem);
			if (isExixtKey) {
				cacheItem.Ref();
				cache = cacheItem.item;
				return true;
			}
		}
		// On a miss, the out value is default(T) from defaultItem, whose item is never set.
		cache = defaultItem.item;
		return false;
	}
	
	public void SetCache(string key, T cache, bool canStoreCache = true, int addSize = 1)
	{
		if (key == null || cache == null) {
			return;
		}

		// 新規登録
		CacheItem newItem = new CacheItem();
		
		// 登録済みのキーを登録した場合
		if (dict.ContainsKey(key)) {
			// A reused key destroys the old value first, even if it still has references.
			ClearCache(key);
		}
		
		newItem.item = cache;
		newItem.size = addSize;
		newItem.Ref();
		dict[key] = newItem;
		
		// recache用の画像はキャッシュ数に含めない
		if (canStoreCache) {
			currentSize += addSize;
			
			// 古い余ってるやつを捨てる
			if (isExistNonRefObject && currentSize >= limitSize) {
				// Example: with limit 30 and current size 29, adding 1 reaches 30 and triggers the
				// sweep if some entry is unreferenced.
				ClearCacheNonRefObject();
				System.GC.Collect();
				Resources.UnloadUnusedAssets();
			}
		}
	}
	
	public void ClearCacheNonRefObject()
	{
		List<string> clearKeys = new List<string>();
		// Keys are gathered first because removing from the dictionary while enumerating it would
		// throw.
		foreach (KeyValuePair<string, CacheItem> kvp in dict) {
			if (kvp.Value.RefCount <= 0) {
				clearKeys.Add(kvp.Key);
			}
		}
		foreach (string key in clearKeys) {
			ClearCache(key);
		}
		isExistNonRefObject = false;
	}
	
	public void ClearCache(string key)
	{
		if (key == null) {
			return;
		}
		
		if (dict.ContainsKey(key)) {

			currentSize -= dict[key].size;

			if (destoryFunc != null) {
				destoryFunc(dict[key].item);
			}
			
			dict.Remove(key);
		}
	}
	
	// LWFからDestroyされるタイミングで，UnloadImageを呼ぶ
	// 参照カウントを減算する
	// 減算後，参照カウントが0になっていたら，キャッシュを破棄する
	// ただ，まだキャッシュに余裕があるようだったら，破棄しない
	public bool Unload(T val)
	{
		if (val != null) {
			string key = GetKeyByValue(val);
			if (!string.IsNullOrEmpty(key)) {
				int result = dict[key].Unref();
				if (result <= 0) {
					isExistNonRefObject = true;
					if (currentSize >= limitSize) {
						ClearCache(key);
					}
				}
				return true;
			}
		}
		return false;
	}
	
	public void ClearCacheAll()
	{
		// Destroy callbacks are invoked for every entry, and currentSize is reset.
		if (destoryFunc != null) {
			foreach (CacheItem cacheItem in dict.Values) {
				destoryFunc(cacheItem.item);
			}
		}
		dict.Clear();
		currentSize = 0;
		isExistNonRefObject = false;
	}
	
	private string GetKeyByValue(T val)
	{
		foreach (KeyValuePair <string, CacheItem> kvp in dict) {
			// Linear search by Equals; if one value is stored under several keys, the first match
			// wins.
			if (val.Equals(kvp.Value.item)) {
				return kvp.Key;
			}
		}
		return null;
	}
}
