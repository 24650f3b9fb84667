/*
 * Enums for entry input: the character set, which key layout is in use, and the kind of each key.
 */
using UnityEngine;

namespace ChaseGame.Entry
{
  public enum CharacterType
  {
    None,
    Hiragana,
    Katakana,
    Eigo
  }

  public enum UseKeyLayout
  {
    Hiragana,
    Katakana,
    Eigo
  }

  public enum KeyType
  {
    /// <summary>
    /// No KeyType member is 0, so default(KeyType) matches no name; after Enable, Dakuon,
    /// HalfDakuon and CapitalLetter take 2, 3 and 4.
    /// </summary>
    Disable = -1,
    Enable = 1,
    Dakuon,
    HalfDakuon,
    CapitalLetter
  }
}
