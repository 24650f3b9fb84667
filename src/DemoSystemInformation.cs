/*
 * Shows a hidden panel of system identifiers and the OS activation record for ten seconds whenever
 * the inherited Success flag is set. Start launches a coroutine that tracks how long the IoCardEe
 * input is held, fills the text once, hides the panel, then checks Success every frame. The three
 * overrides give the base class the trigger, the held state and the hold time of that one input.
 */
using System.Text;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using KAMUNITY;
using KAM;

/// <summary>
/// デモ中のシステム情報表示クラス
/// </summary>
public class DemoSystemInformation : TestModeSkeleton.TestModeSecretCommand
{
	[SerializeField] private Image panel;
	[SerializeField] private TMP_Text info;

	private readonly float displaySec = 10f;//!< 表示時間

    float pressSec = 0f;

    protected override bool IsTrigger() { return UJKIO.IsTrigger(BooleanInputType.IoCardEe); }
    protected override bool IsPress() { return UJKIO.GetBoolean(BooleanInputType.IoCardEe); }
    protected override float GetPressSec() { return pressSec; }

	IEnumerator Start()
	{
		StartCoroutine(CoPressCounter());

		SetText();
		SetDisp(false);
		for (; ; )
		{
			if (Success)
			{
				SetDisp(true);

				yield return new WaitForSeconds(displaySec);

				base.Restart();

				SetDisp(false);
			}
			else
			{
				yield return null;
			}

		}
	}

	void SetDisp(bool isDisp)
	{
		panel.enabled = info.enabled = isDisp;
	}

    IEnumerator CoPressCounter()
    {
        for (; ; )
        {
            // Hold time adds up frame time while pressed and drops to zero on release: three held
            // frames of 0.02 s give 0.06 s.
            pressSec = IsPress() ? pressSec + Time.deltaTime : 0f;
            yield return null;
        }
    }

	/// <summary>
	/// システム情報のセット
	/// </summary>
	void SetText()
	{
		// Without an active KamunityInstance the text is left as it was set in the prefab.
		if (!KamunityInstance.isActive)
		{
			return;
		}

		StringBuilder sb = new StringBuilder();
		sb.AppendLine("SYSTEM ID  :" + TestModeSkeleton.SystemInformation.HyphenInsertedString(Avs.GetSystemId(), 4));
		sb.AppendLine("HARDWARE ID:" + TestModeSkeleton.SystemInformation.HyphenInsertedString(Avs.GetHardwareId(), 4));
		sb.AppendLine("ACCOUNT KEY:" + TestModeSkeleton.SystemInformation.HyphenInsertedString(Avs.GetAccountId(), 4));
		sb.AppendLine("LICENSE KEY:" + TestModeSkeleton.SystemInformation.HyphenInsertedString(Avs.GetLicenseId(), 4));
		sb.AppendLine("ACTIVATION:" + GetOsActivationDate());

		info.text = sb.ToString();
	}

	/// <summary>
	/// OSアクティベーション日時を取得する
	/// </summary>
	string GetOsActivationDate()
	{
		Win10ActLog.ACTIVATION_INFO info = new Win10ActLog.ACTIVATION_INFO();
		Win10ActLog.GetLastActLog(ref info);

		StringBuilder sb = new StringBuilder(32);
		// A positive count gives the timestamp followed by "-" and the count, so a count of 3
		// gives "<timestamp>-3"; otherwise the result is just "-".
		if (info.count > 0)
		{
			Win10ActLog.GetTimestampString(info.lastGenerateTime, sb, sb.Capacity);
			sb.Append(string.Format("-{0}", info.count));
		}
		else
		{
			sb.Append("-");
		}
		return sb.ToString();
	}

}
