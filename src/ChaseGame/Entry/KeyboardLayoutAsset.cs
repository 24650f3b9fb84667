/*
 * Asset created from the editor menu that describes a keyboard layout as a character type plus an
 * ordered list of keys, each with a key type (Disable by default) and a string parameter.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ChaseGame.Entry
{

    [CreateAssetMenu(fileName = "KeyBoardLayout", menuName = "EntryScene/KeyBoardLayout")]
    public class KeyboardLayoutAsset : ScriptableObject
    {
        [Serializable]
        public class Key
        {
            [SerializeField] public KeyType keyType = KeyType.Disable;
            [SerializeField] public string parameter = "";
        }

        [SerializeField] public CharacterType characterType;
        [SerializeField] public List<Key> keyList;
    }
}
