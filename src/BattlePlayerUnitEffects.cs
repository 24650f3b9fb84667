/*
 * An empty component that marks a unit's effect holder and satisfies the character effect
 * interface.
 */
using UnityEngine;

public class BattlePlayerUnitEffects : MonoBehaviour, IChasePlayerEffect
{
}
