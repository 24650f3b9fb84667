using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ChaseGame
{
	/// <summary>
	/// Caches sprites by key. Each key is loaded at most once and stays cached until Dispose.
	/// </summary>
	public class UIImagePool : IDisposable, IAssetPool<Sprite>
	{
		private readonly Dictionary<string, ContentsAssetLoadOperator<Sprite>> m_assets = new Dictionary<string, ContentsAssetLoadOperator<Sprite>>();

		public IEnumerator Reload(string uiCategory, IEnumerable<ValueTuple<string, string>> items)
		{
			if(items == null) { yield break; }

			// 1. ロードするアイテムを抽出
			var tasks = new Dictionary<string, ContentsAssetLoadOperator<Sprite>>();
			foreach(var item in items)
			{
				// Skips keys that are already cached or already queued in this batch. The first
				// path listed for a key wins.
				if(m_assets.ContainsKey(item.Item1) || tasks.ContainsKey(item.Item1))
				{
					continue;
				}
				var task = ContentsAssetLoader.LoadUIAsset<Sprite>(uiCategory, $"{item.Item2}.png");
				if(task != null)
				{
					tasks.Add(item.Item1, task);
				}
			}

			// 2. ロードが完了したら辞書に格納する
			foreach(var kvp in tasks)
			{
				// Waits for each load in turn. A sprite becomes rentable only after its own load
				// has finished.
				yield return kvp.Value;
				m_assets.Add(kvp.Key, kvp.Value);
			}
		}

		public Sprite Rent(string item)
		{
			if(m_assets.TryGetValue(item, out var result))
			{
				return result.resource;
			}

			// Returns null for a key that was never loaded or is still loading.
			return null;
		}

		public void Dispose()
		{
			foreach (var item in m_assets)
			{
				// Releases every cached load before the cache is cleared.
				item.Value.Release();
			}
			m_assets.Clear();
		}
	}
}
