/*
 * Plays the stamp animation for one slot of a stamp card, chosen by index.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace ChaseGame.EventTALBETOR2023Stamp
{
    public class TALBETOR2023StampCardUI : MonoBehaviour
    {
        // スタンプアニメーション
        [SerializeField] private List<Animator> stampAnim;

        // index の有効位置スタンプを表示
        internal void Stamp(int index)
        {
            // Indices at or above the list count are ignored, and so are slots whose "in"
            // parameter already reads true.
            if (stampAnim.Count > index && !stampAnim[index].GetBool("in"))
            {
                stampAnim[index].SetTrigger("in");
            }
        }
    }
}
