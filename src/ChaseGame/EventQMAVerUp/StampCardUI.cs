/*
 * Plays per-slot stamp animations on a card.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ChaseGame.EventQMAVerUp
{
    public class StampCardUI : MonoBehaviour
    {
        #region 可変要素
        [SerializeField]
        List<Animator> stampAnim = default;
        #endregion

        #region スタンプ演出
        internal void Stamp(int index)
        {
            // Skips slots beyond the list and slots whose in bool is already set.
            if (stampAnim.Count > index && stampAnim[index].GetBool("in") != true)
            {
                stampAnim[index].SetTrigger("in");
            }
        }
        #endregion
    }
}
