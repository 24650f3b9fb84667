/*
 * Debug-menu row showing a label and a value; Label and Value write their texts directly, while
 * UpdateValue hands the value Text to UpdateAction to fill.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

class DebugMenuItemLabel : MonoBehaviour
{
	[SerializeField]
	Text LabelText = null;

	[SerializeField]
	Text ValueText = null;

	public string Label
	{
		set
		{
			LabelText.text = value;
		}
	}
	public string Value
	{
		set
		{
			ValueText.text = value;
		}
	}
	public System.Action<Text> UpdateAction
	{
		set; get;
	}

	public void UpdateValue()
	{
		if (ValueText == null) { return; }

		UpdateAction(ValueText);
	}
}
