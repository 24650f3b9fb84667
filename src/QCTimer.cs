/*
 * Shows the time elapsed since this component started, rewritten every frame.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class QCTimer : MonoBehaviour
{
    //タイマー
    [SerializeField]
    [Tooltip("経過時間")]
    Text timer;

    IEnumerator Start()
    {
        DateTime start = DateTime.Now;

        while (true)
        {
            TimeSpan time = DateTime.Now - start;
            // hh is only the hours component, so once 24 hours pass the display wraps back to 00.
            timer.text = string.Format("{0:hh\\:mm\\:ss}", time);
            yield return null;
        }
    }
}
