/*
 * Wraps an integer event currency count. ChangeValue is raised only when the stored value actually
 * changes, and the count is shown as a full-width string capped at MAX_CURRENCY.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace ChaseGame.EventTALBETOR2023Stamp
{
    // イベント通貨管理
    public class TALBETOR2023EventCurrency
    {
        // 格納値
        private int _Count;
        const int MAX_CURRENCY = 9999;

        public TALBETOR2023EventCurrency(int count)
        {
            _Count = count;
        }

        // 格納値アクセサ
        public int Count
        {
            get
            {
                return _Count;
            }
            set
            {
                if (_Count != value)
                {
                    _Count = value;
                    ChangeValue.InvokeSafety(this);
                }
            }
        }

        // 文字列
        public string CountString
        {
            get
            {
                // The cap applies only to the text: a count of 12345 displays as 9999, while Count
                // itself still returns 12345.
                return Math.Min(MAX_CURRENCY, Count).ToString().ConvertFullWidthChar();
            }
        }

        // イベント
        public Action<TALBETOR2023EventCurrency> ChangeValue { get; set; }
    }
}
