/*
 * Component owning an ImageCache of image dataset loads. Each load is keyed by character id,
 * sprite variation and suffix, and later calls with the same key share it. All loads are released
 * when the component is destroyed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CharacterImageChaceAccessor : MonoBehaviour
{
    public class ImageCache
    {
        readonly Dictionary<string, ContentsAssetLoadOperator<CharacterImageDataset>> m_Assets = new Dictionary<string, ContentsAssetLoadOperator<CharacterImageDataset>>();

        public void Load(int charaId, ContentsAssetLoader.CharaSpriteVariation variation, string suffix, Action<CharacterImageDataset> onLoaded)
        {
            // E.g. id 5 and suffix "b" give "5_<variation name>_b", so each combination loads
            // once.
            var key = $"{charaId}_{variation}_{suffix}";
            if (!m_Assets.TryGetValue(key, out var op))
            {
                m_Assets[key] = op = ContentsAssetLoader.LoadCharaImageDataset(charaId, variation, suffix);
            }
            // Each call adds its own handler, so every caller receives the dataset, taken from
            // result2.
            op.completed += r => onLoaded?.Invoke(r.result2);
        }

        public void Release()
        {
            foreach (var op in m_Assets.Values)
            {
                op.Release();
            }
            m_Assets.Clear();
        }
    }

    public ImageCache Cache { get; } = new ImageCache();

    public static CharacterImageChaceAccessor AddComponet(GameObject go) => go.AddComponent<CharacterImageChaceAccessor>();

    void OnDestroy()
    {
        // Releases every cached load together with the component.
        Cache.Release();
    }
}
