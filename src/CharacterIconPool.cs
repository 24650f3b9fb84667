/*
 * Loads icon sprites per character id and caches each load operator. Reload is a coroutine that
 * yields every new load and skips ids already present. Rent returns the loaded sprite, or null for
 * an unknown id. Dispose releases every operator and empties the cache.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterIconPool : IAssetPool<Sprite, int>, IDisposable
{
    readonly Dictionary<int, ContentsAssetLoadOperator<Sprite>> m_Assets = new Dictionary<int, ContentsAssetLoadOperator<Sprite>>();

    public IEnumerator Reload(IEnumerable<int> characters)
    {
        foreach (var chara in characters)
        {
            if (m_Assets.ContainsKey(chara))
            {
                continue;
            }
            // The id is padded to three digits, e.g. 7 becomes chara_icon_007.png.
            var op = ContentsAssetLoader.LoadUIAsset<Sprite>("CharacterIcon", $"chara_icon_{chara:D3}.png");
            m_Assets[chara] = op;
            yield return op;
        }
    }

    public Sprite Rent(int identifier) => m_Assets.TryGetValue(identifier, out var op) ? op.resource : null;

    public void Dispose()
    {
        foreach (var op in m_Assets.Values)
        {
            op.Release();
        }
        m_Assets.Clear();
    }
}
