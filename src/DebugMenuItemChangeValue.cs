/*
 * Debug-menu row with increment and decrement buttons; each press runs its own action, then calls
 * UpdateValue so the shown value reflects the change.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

class DebugMenuItemChangeValue : DebugMenuItemLabel
{
	[SerializeField]
	Button IncButton;

	[SerializeField]
	Button DecButton;

	public System.Action IncAction
	{
		set; get;
	}

	public System.Action DecAction
	{
		set; get;
	}

	// Button押下
	public void OnPressIncButton()
	{
		CallbackUtil.InvokeSafety(IncAction);
		UpdateValue();
	}

	public void OnPressDecButton()
	{
		CallbackUtil.InvokeSafety(DecAction);
		UpdateValue();
	}
}
