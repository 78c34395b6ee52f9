/*
 * Renders menu items as rich-text lines coloured by state, moves the selection past unselectable
 * items, crossfades the description, and fires the selected item's OnSelect on Submit or a
 * controller press. OpenMenu records where each menu was entered from and the index selected
 * there, then only sends Blink to the control FSM. The items change when SwapMenu reads the data
 * for CurrentMenu and restores the remembered selection.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Text;

public class MenuController : MonoBehaviour {
	public AudioSource menuMove;
	public PlayMakerFSM ControlFsm;

	public TextMesh MenuHeading;
	public Text MenuText, MenuDesc;

	public static MenuController Current;

	private List<MenuItemBase> currentMenuItems;
	private Dictionary<string, int> LastSelectedItem = new Dictionary<string, int>();
	private Dictionary<string, string> PreviousMenu = new Dictionary<string, string>();
	public string CurrentMenu = "MainMenu";

	private int selectedIndex = -1;
	private string updateDescription = string.Empty;
	private float descriptionAlpha;
	private float prevVertical;

	private void Awake() {
		Current = this;
	}

	#region Menu
	public string GenMenuText() {
		var sb = new StringBuilder();
		foreach (MenuItemBase item in currentMenuItems) {
			sb.Append("<color=#000");
			// The final hex digit is f for the selected item, 7 for other selectable items and 2
			// for unselectable ones.
			sb.Append(item.Selectable ? (IsSelected(item) ? 'f' : '7') : '2');
			sb.Append(">");
			sb.Append(item.GenerateText());
			sb.Append("</color>");
			sb.AppendLine();
		}
		return sb.ToString();
	}
	private void RefreshMenu() {
		MenuText.text = GenMenuText();
		updateDescription = currentMenuItems[selectedIndex].GenerateDescription();
		// Null means there is no crossfade to run because the text is already showing.
		if (updateDescription == MenuDesc.text) updateDescription = null;
	}
	public void MenuMove(int delta) {
		int old = selectedIndex;

		// Scans in the delta direction up to the list bounds. With items [A, B(unselectable), C]
		// and index 0, delta 1 skips B and selects C. If nothing selectable is found, the index
		// and sound are unchanged.
		for (int i = selectedIndex + delta; i >= 0 && i < currentMenuItems.Count; i += delta) {
			if (currentMenuItems[i].Selectable) {
				selectedIndex = i;
				RefreshMenu();
				break;
			}
		}

		if (old != selectedIndex) menuMove.Play();
	}
	private bool IsSelected(MenuItemBase item) {
		if (selectedIndex < 0) return false;
		return item == currentMenuItems[selectedIndex];
	}
	public void OpenMenu(string nextMenu) {
		OpenMenu(nextMenu, false);
	}
	public void OpenMenu(string nextMenu, bool goingBack) {
		// Going back records nothing, so the back chain survives. Entries are removed before Add
		// because Dictionary.Add throws on an existing key.
		if (!string.IsNullOrEmpty(CurrentMenu) && !goingBack) {
			if (PreviousMenu.ContainsKey(nextMenu)) PreviousMenu.Remove(nextMenu);
			PreviousMenu.Add(nextMenu, CurrentMenu);
			if (LastSelectedItem.ContainsKey(CurrentMenu)) LastSelectedItem.Remove(CurrentMenu);
			LastSelectedItem.Add(CurrentMenu, selectedIndex);
		}

		ControlFsm.SendEvent("Blink");
		CurrentMenu = nextMenu;
	}
	public void GoBack() {
		// Relies on an entry recorded when this menu was opened going forward.
		OpenMenu(PreviousMenu[CurrentMenu], true);
	}
	public void SwapMenu() {
		var m = MenuData.GetMenuData(CurrentMenu);
		OpenMenu(m);
	}
	private void OpenMenu(MenuData.MenuDataInfo menu) {
		MenuHeading.text = menu.Heading;
		currentMenuItems = menu.Items;
		// A first visit selects the first selectable item via MenuMove from -1.
		if (LastSelectedItem.ContainsKey(CurrentMenu))
			selectedIndex = LastSelectedItem[CurrentMenu];
		else {
			selectedIndex = -1;
			MenuMove(1);
		}
		RefreshMenu();
	}
	#endregion

	#region Menu Actions
	public enum MenuAction {
		ExitGame,
	}

	public void Action(MenuAction action) {
		switch (action) {
			case MenuAction.ExitGame:
				Application.Quit();
				break;
		}
	}

	public void LoadLevel(string levelname, string param) {
		ControlFsm.FsmVariables.GetFsmString("LevelName").Value = levelname;
		ControlFsm.FsmVariables.GetFsmString("LevelParam").Value = param;
		
		ControlFsm.SendEvent("LoadLevel");
		updateDescription = string.Empty;
	}
	#endregion
	
	private void Update() {
		#region Handle description crossfade

		// Fades out at 4 per second (at most 0.25 s), swaps the text when alpha reaches 0, then
		// fades back in. LoadLevel's empty string fades the text out to blank.
		if (updateDescription != null) {
			if (descriptionAlpha > 0) {
				descriptionAlpha -= Time.deltaTime * 4.0f;
			} else {
				MenuDesc.text = updateDescription;
				updateDescription = null;
			}
		} else {
			descriptionAlpha += Time.deltaTime * 4.0f;
		}

		descriptionAlpha = Mathf.Clamp01(descriptionAlpha);
		var col = MenuDesc.color;
		MenuDesc.color = new Color(col.r, col.g, col.b, descriptionAlpha);

		#endregion
		#region Move menu when buttons pressed

		var cVertical = Input.GetAxisRaw("Vertical");
		bool jvUp = false, jvDown = false;
		if (SteamControllerRelay.GetAnyPressDown(0x100000000)) {
			if (SteamControllerRelay.GetMaxTouchpadPos().y > 0)
				jvUp = true;
			else
				jvDown = true;
		}
		// Only the frame the stick crosses ±0.5 counts, so holding it moves once. Up is positive
		// and moves the selection toward index 0.
		if (cVertical > 0.5f && prevVertical < 0.5f || jvUp) MenuMove(-1);
		if (cVertical < -0.5f && prevVertical > -0.5f || jvDown) MenuMove(1);

		prevVertical = cVertical;

		#endregion
		#region Select item

		bool select = Input.GetButtonDown("Submit");
		select |= SteamControllerRelay.GetAnyPressDown(2);

		if (select) {
			// Assumes a valid selection: an index of -1 here would be out of range.
			currentMenuItems[selectedIndex].OnSelect();
			RefreshMenu();
		}

		#endregion
	}
}
