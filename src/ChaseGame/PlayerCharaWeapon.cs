/*
 * A static flag shared by every instance, which ToggleAttackView flips starting from false.
 */
using UnityEngine;

namespace ChaseGame
{
    public class PlayerCharaWeapon : MonoBehaviour
    {
        public static bool IsAttackViewVisible { get; private set; }

        public static void ToggleAttackView() => IsAttackViewVisible = !IsAttackViewVisible;
    }
}
