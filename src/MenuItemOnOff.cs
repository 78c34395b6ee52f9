/*
 * A boolean menu toggle stored in PlayerPrefs under settingName as 1 or 0, with defValue used when
 * the setting is absent.
 */
using UnityEngine;

public class MenuItemOnOff : MenuItemBase
{
	bool defValue;
	string text;
	string settingName;
	string description;

	public MenuItemOnOff(string text, string settingName, bool defValue, string description)
	{
		this.text = text;
		this.settingName = settingName;
		this.defValue = defValue;
		this.description = description;

		// Writes the current value back, so a missing setting is saved with its default during
		// construction.
		Value = Value;
	}

	public override bool Selectable
	{
		get { return true; }
	}

	public override void OnSelect()
	{
		Value = !Value;
	}

	public override void OnMove(int delta)
	{
		// A positive delta turns the setting on; zero or a negative delta turns it off.
		Value = delta > 0;
	}

	bool Value
	{
		get { return UnityEngine.PlayerPrefs.GetInt(settingName, defValue ? 1 : 0) == 1; }
		set { UnityEngine.PlayerPrefs.SetInt(settingName, value ? 1 : 0); }
	}

	public override string GenerateText()
	{
		return text + ": " + (Value ? "On" : "Off");
	}

	public override string GenerateDescription()
	{
		return description;
	}
}
