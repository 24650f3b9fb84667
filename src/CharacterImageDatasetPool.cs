/*
 * Loads character image datasets by string id from the address "CharaImage/" plus the id, and
 * caches each operator. Reload is a coroutine that yields every new load and skips null or known
 * ids. Rent returns the loaded dataset, or null for a null or unknown id. Dispose releases all
 * loads.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class CharacterImageDatasetPool : IAssetPool<CharacterImageDataset>, IDisposable
{
    readonly Dictionary<string, ContentsAssetLoadOperator<CharacterImageDataset>> m_Assets = new Dictionary<string, ContentsAssetLoadOperator<CharacterImageDataset>>();

    public IEnumerator Reload(IEnumerable<string> identifiers)
    {
        foreach (var id in identifiers)
        {
            // Null ids are skipped, since a dictionary key cannot be null.
            if (id == null || m_Assets.ContainsKey(id))
            {
                continue;
            }
            var op = ContentsAssetLoader.LoadAssetsByKey<CharacterImageDataset>("CharaImage/" + id);
            m_Assets[id] = op;
            yield return op;
        }
    }

    public CharacterImageDataset Rent(string identifier) => identifier != null && m_Assets.TryGetValue(identifier, out var op) ? op.resource : null;

    public void Dispose()
    {
        foreach (var op in m_Assets.Values)
        {
            op.Release();
        }
        m_Assets.Clear();
    }
}
