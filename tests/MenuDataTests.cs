/*
 * Checks that level-selection menus are generated from the level list, with Back as the last item
 * of each, and that no menu named Playground exists.
 */
using System.Linq;
using Xunit;

public class MenuDataTests : World
{
    static string[] Texts(string menu)
    {
        return MenuData.GetMenuData(menu).Items.Select(i => i.GenerateText()).ToArray();
    }

    [Fact]
    public void LevelSelectIsBuiltFromTheLevelList()
    {
        Assert.Equal(new[] { "White Path", "Back" }, Texts("LevelSelect"));
        Assert.Equal(new[] { "Beginning", "Door and Key", "First Encounter", "Second Encounter",
            "Third Encounter", "Third Battle", "Back" }, Texts("White Path"));
        Assert.False(MenuData.HasMenu("Playground"));
    }
}
