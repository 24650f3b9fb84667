/*
 * Component with no fields or methods; it does nothing on its own.
 */
using UnityEngine;

public class CharacterSpringBoneGroundAdjuster : MonoBehaviour
{
}
