/*
 * Builds, in the static constructor, a table of named menus, each holding a heading and an ordered
 * list of items. GetMenuData looks menus up, and MenuItemSubmenu calls HasMenu to check that a
 * target exists. Fixed menus are declared inline. LevelSelect is then filled from the lines of
 * LevelList.Levels, and QualityLevels from the engine's quality names. Both generators insert
 * entries before the last item, so a Back item placed last stays at the bottom.
 */
using System.Collections.Generic;

public static class MenuData
{
	private const string L00_WHITEPATH = "WhitePath";

	public class MenuDataInfo
	{
		public string Heading;
		public List<MenuItemBase> Items;
	}

	private static Dictionary<string, MenuDataInfo> Data;

	static MenuData()
	{
		Data = new Dictionary<string, MenuDataInfo>
		{
			{
				"MainMenu",
				new MenuDataInfo
				{
					Heading = "Main Menu",
					Items = new List<MenuItemBase>()
					{
						new MenuItemSubmenu("New Game", string.Empty, string.Empty),
						new MenuItemSubmenu("Continue", string.Empty, string.Empty),
						new MenuItemSubmenu("LevelSelect", "LevelSelect", string.Empty),
						new MenuItemSubmenu("Settings", "Settings", string.Empty),
						new MenuItemSubmenu("Exit", "Exit", string.Empty),
					}
				}
			},
			{
				"TheChair",
				new MenuDataInfo
				{
					Heading = "The Chair",
					Items = new List<MenuItemBase>()
					{
						new MenuItemLabel("Choose pacing mode:"),
						new MenuItemLoadLevel("Normal", "Chair", ";Normal", "Ideal mode if you're playing on your own and have a bit of time to enjoy all the scenery around you. Progression is triggered automatically."),
						new MenuItemLoadLevel("Fast Demo Loop", "Chair", ";Fast", "Useful for demoing Rift in public. Intervals are short to give roughly 5 minutes of playthrough per person. On constant loop."),
						new MenuItemLoadLevel("Player Controlled", "Chair", ";User", "Stay in any scenery as long as you want! The progression is triggered by pressing spacebar/(X) anytime after hearing a chime. NOT RECOMMENDED for your first playthrough."),
						new MenuItemLoadLevel("Space Scene Only", "Chair", ";Space", "You kept asking so here it is! Relax in the space scene however long you want! :3 Double press Esc to return."),
						new MenuItemLabel(""),
						new MenuItemSubmenu("Quality Settings", "QualityLevels", "Allows you to decrease or increase the quality level to better suit the performance of your computer."),
						new MenuItemFunction(
							() => "Mirror: " + (OculusCameraController.Mirroring ? "On" : "Off"),
							() => "Enables or disables mirroring of game output to a window on your screen. <b>NOTE:</b> If you are experiencing performance issues, try disable this.",
							() => OculusCameraController.Mirroring = !OculusCameraController.Mirroring,
							() => InputController.displayDeviceType == InputController.DisplayDeviceType.Rift
						),						
						new MenuItemOnOff("Show Body", "ChairBodyVisible", true, "Allows you to hide the body in the chair. This can improve immersion for some users, since the body doesn't track your head motion."),
						new MenuItemFunction(
							() => "V-Sync: " + (UnityEngine.QualitySettings.vSyncCount == 0 ? "Off" : "On"),
							() => "Enables or disables V-Sync. It's recommended to have it turned off.",
							() => UnityEngine.QualitySettings.vSyncCount = UnityEngine.QualitySettings.vSyncCount == 0 ? 1 : 0,
							() => true
						),						
						new MenuItemSubmenu("Credits", "CreditsChair", "Information about authors of the experience.\n\nVisit www.vrexperience.example for more!"),
						new MenuItemSubmenu("Exit", "Exit", "Return to desktop"),
					}
				}
			},
			{
				"CreditsChair",
				new MenuDataInfo
				{
					Heading = "Credits",
					Items = new List<MenuItemBase>()
					{
						new MenuItemLabel("Created by:\nAlex Doe\nwww.alexdoe.example\n\nSound design by:\nSam Roe\n\nDetailed credits in README"),
						new MenuItemBack(),
					}
				}
			},
			{
				"Exit",
				new MenuDataInfo
				{
					Heading = "Exit",
					Items = new List<MenuItemBase>()
					{
						new MenuItemLabel("Really Exit?"),
						new MenuItemAction("Yes", MenuController.MenuAction.ExitGame, "Aww :("),
						new MenuItemBack("No"),
					}
				}
			},
			{ 
				"LevelSelect", new MenuDataInfo 
				{
					Heading = "Level Select",
					Items = new List<MenuItemBase>
					{
						new MenuItemBack()
					}
				}
			},
			{ 
				"QualityLevels", new MenuDataInfo 
				{
					Heading = "Quality Level",
					Items = new List<MenuItemBase>
					{
						new MenuItemBack()
					}
				}
			}
		};

		// These run after Data exists because they look menus up by name, and the level parser
		// adds menus to Data.
		ParseLevelList(GetMenuData("LevelSelect"));
		GenQualityLevel(GetMenuData("QualityLevels"));
	}

	public static MenuDataInfo GetMenuData(string name)
	{
		// Throws KeyNotFoundException for an unknown name; check HasMenu first when a name may be
		// missing.
		return Data[name];
	}

	public static bool HasMenu(string name)
	{
		return Data.ContainsKey(name);
	}

	private static void GenQualityLevel(MenuDataInfo root)
	{
		// This becomes the index of the first quality name containing "good" in any case, and
		// levels above it get a warning description. The loop has no bound, so some quality name
		// must contain that word.
		int goodIndex = 0;

		while (!UnityEngine.QualitySettings.names[goodIndex].ToLower().Contains("good"))
			goodIndex++;

		for (int i = 0;i < UnityEngine.QualitySettings.names.Length; i++)
		{
			// A per-iteration copy, so each lambda keeps its own level index.
			int index = i;
			// Each item goes before the last entry, the Back item, so the levels appear in order
			// above it.
			root.Items.Insert(root.Items.Count - 1, new MenuItemFunction(
				() => {
					string name = UnityEngine.QualitySettings.names[index];

					// If it's currently set, color it red
					if (UnityEngine.QualitySettings.GetQualityLevel() == index)
						name = "<color=#a00>" + name + "</color>";

					return name; 
				},
				() => index > goodIndex ? "<color=#f00><b>WARNING:</b></color> Using quality settings higher than Good is highly discouraged even on high-end computers and might result in uncomfortable stuttering during more intensive scenes. Not recommended for first playthrough." : string.Empty,
				() =>
				{
					// Selecting applies the level and returns to the previous menu. The final
					// delegate makes the current level unselectable.
					UnityEngine.QualitySettings.SetQualityLevel(index);

					// Go back to the prevous level even if it has no items
					MenuController.Current.GoBack();
				},
				() => UnityEngine.QualitySettings.GetQualityLevel() != index
			));
		}
	}
		
	/// <summary>
	/// Builds nested menus from one entry per line. The number of dashes sets the depth, and depth
	/// 1 belongs directly to root. Lines that start with // and lines without dashes are skipped.
	/// </summary>
	private static void ParseLevelList(MenuDataInfo root)
	{
		var g = LevelList.Levels.Split(
			new string[] { System.Environment.NewLine },
			System.StringSplitOptions.RemoveEmptyEntries
		);
		List<string> path = new List<string>();

		List<MenuDataInfo> levels = new List<MenuDataInfo>();
		levels.Add(root);

		string targetMenu = string.Empty;
		foreach (string str in g)
		{
			if (str.IndexOf("//") == 0)
				continue;

			// Depth counts every dash in the line, not only the leading ones.
			int depth = str.Count('-');

			if (depth == 0)
				continue;

			while (path.Count < depth)
				path.Add(string.Empty);

			path[depth - 1] = str;

			// For example, "- Forest #Woods" (depth 1) creates a Forest menu under root and sets
			// targetMenu to Woods. A following line "-- Part A @ start" (depth 2) then adds an
			// item to Forest that loads Woods with the parameter start.
			if (str.Contains("@"))
			{
				// Level
				// Level Name@(Level Parameters)

				string name;
				string param;
				LevelEntrySplit(str, out name, out param, '@');

				// We insert the level before the back button 
				var list = levels[depth - 1].Items;
				// The parent is the menu created by the latest menu line at depth-1, or root for
				// depth 1.
				list.Insert(list.Count - 1, new MenuItemLoadLevel(name, targetMenu, param));
			} else
			{
				// Menu

				string name;
				if (str.Contains("#"))
				{
					LevelEntrySplit(str, out name, out targetMenu, '#');
				} else
				{
					// Without #, targetMenu keeps the value from the last # line, so later levels
					// inherit it.
					name = str.Replace("-", string.Empty).Trim();
				}

				// SubMenu
				while (levels.Count < depth + 1)
					levels.Add(null);

				levels[depth] = new MenuDataInfo
				{
					Heading = name,
					Items = new List<MenuItemBase>()
				};

                // Insert back button
                levels[depth].Items.Add(new MenuItemBack());

                // Data.Add throws on a duplicate, so menu names in the list must be unique and
                // must not match the fixed menus.
                Data.Add(name, levels[depth]);

				// We insert the submenu item before the back button 
				var list = levels[depth - 1].Items;
				// The submenu item targets the menu just registered under the same name.
				list.Insert(list.Count - 1, new MenuItemSubmenu(name, name));
			}
		}
	}

	/// <summary>
	/// Removes all dashes, splits on the separator and trims both parts. Text after a second
	/// separator is dropped, and a line without the separator throws at spl[1].
	/// </summary>
	private static void LevelEntrySplit(string entry, out string name, out string param, char separator)
	{
		entry = entry.Replace("-", string.Empty);

		var spl = entry.Split(separator);

		name = spl[0].Trim();
		param = spl[1].Trim();
	}
}
