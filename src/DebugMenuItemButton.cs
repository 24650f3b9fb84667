/*
 * Debug-menu row with one button; a press runs ButtonAction, then refreshes the value text through
 * UpdateValue.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

class DebugMenuItemButton : DebugMenuItemLabel
{
	[SerializeField]
	Button Button;

	public System.Action ButtonAction
	{
		set; get;
	}

	// Button押下
	public void OnPressButton()
	{
		CallbackUtil.InvokeSafety(ButtonAction);
		UpdateValue();
	}
}
