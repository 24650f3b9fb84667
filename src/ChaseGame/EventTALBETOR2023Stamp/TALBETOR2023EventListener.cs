using System;
using UnityEngine;

namespace ChaseGame.EventTALBETOR2023Stamp
{
    // 共通処理
    public class TALBETOR2023EventListener : MonoBehaviour
    {
        // スタンプ獲得
        public Action Stamp { get; set; }
    }
}
