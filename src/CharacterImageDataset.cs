/*
 * Asset pairing a character's body sprite with its face sprites; faces defaults to an empty array.
 */
using UnityEngine;

public class CharacterImageDataset : ScriptableObject
{
    public Sprite body;
    public Sprite[] faces = new Sprite[0];
}
