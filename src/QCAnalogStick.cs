/*
 * Shows the analog stick, read from the Pedal inputs, in a checker. After setting the prompt, it
 * passes the vector and the raw X and Y integers to the checker once per frame, for as long as the
 * object lives.
 */
using System.Collections;
using UnityEngine;
using TestModeSkeleton;

/// <summary>アナログスティックを扱うクラス</summary>
public class QCAnalogStick : MonoBehaviour {
    [Tooltip("アナログスティックチェッカー")]
    [SerializeField] AnalogStickChecker checker;

    #region MonoBehavior
    /// <summary>入力状態を監視する</summary>
    IEnumerator Start() {
        checker.SetPrompt("ANALOG STICK");

        while (true)
        {
			// アナログスティック入力
			checker.Set(UJKIO.GetVector2(Vector2InputType.Pedal),
                        UJKIO.GetInt(IntInputType.PedalX),
                        UJKIO.GetInt(IntInputType.PedalY));
            yield return null;
        }
    }
    #endregion
}
