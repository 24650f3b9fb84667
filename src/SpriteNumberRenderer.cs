/*
 * A Unity component holding one settable integer, Number, which nothing here reads.
 */
using UnityEngine;

public class SpriteNumberRenderer : MonoBehaviour
{
    public int Number { get; set; }
}
