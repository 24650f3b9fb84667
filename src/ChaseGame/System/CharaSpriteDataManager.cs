/*
 * A lazily created singleton that caches character sprites by file name and loads each one through
 * ContentsAssetLoader on its first request.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ChaseGame.System
{
    public class CharaSpriteDataManager
    {
        static CharaSpriteDataManager s_Instance;

        readonly Dictionary<string, Sprite> m_Sprites = new Dictionary<string, Sprite>();

        public static CharaSpriteDataManager Instance => s_Instance ?? (s_Instance = new CharaSpriteDataManager());

        public bool IsLoadComplete => true;

        Sprite Get(string key)
        {
            // A cached null counts as a miss, so a sprite that failed to load or was destroyed is
            // loaded again on the next call.
            if (!m_Sprites.TryGetValue(key, out var sprite) || sprite == null)
            {
                m_Sprites[key] = sprite = ContentsAssetLoader.LoadUIAsset<Sprite>("CharacterIcon", key).resource;
            }
            return sprite;
        }

        /// <summary>
        /// charaId is padded to at least three digits, so 7 becomes 007, and the state is formatted
        /// by its enum ToString.
        /// </summary>
        public Sprite GetCharacterIconSprite(int charaId, CharaDispState state) => Get($"chara_icon_{charaId:D3}_{state}.png");

        public Sprite GetCharacterSprite(int charaId, CharaDispState state) => Get($"chara_{charaId:D3}_{state}.png");

        public Sprite GetLockCharacterIcon() => Get("chara_icon_lock.png");

        public static IEnumerator DestroyAsync()
        {
            // Dropping the instance drops its cache, and the next Instance access starts a new,
            // empty one.
            s_Instance = null;
            yield break;
        }
    }
}
