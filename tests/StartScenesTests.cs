using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using WELSANIA.Core;
using Xunit;

public class StartScenesTests : EngineTest
{
    private static bool Shown(string path) => GameObject.Find(path) != null;
    private static Vector2Int HeroCell => ((Vector2)GameObject.Find("Room/Hero").transform.position).ToVector2Int();

    /// <summary>The main menu's New game button, pressed.</summary>
    private static void NewGame()
    {
        GameObject.Find("Canvas/Menu/NewGameButton").GetComponent<Button>().onClick.Invoke();
        Settle();
    }

    [Fact]
    public void ExitInARoomPausesTheGameAndTheConfirmerGoesBackToTheMainMenu()
    {
        Scenes.Register();
        SceneManager.LoadScene("Main menu");
        Settle();
        NewGame();
        const string settings = "Canvas/SettingsMenu/Settings";
        Assert.False(Shown(settings));

        Press("Exit");
        Assert.True(Shown(settings + "/Main/Audio/Selection"));
        Assert.Equal(0f, Time.timeScale);
        // The hero holds while the menu is open; Up goes round to the menu's last item.
        Press("MoveHorizontal+");
        Press("MoveVertical+");
        Assert.Equal(new Vector2Int(2, 2), HeroCell);
        Assert.True(Shown(settings + "/Main/Exit/Selection"));
        Press("Use");
        Assert.True(Shown(settings + "/Confirmer"));
        Press("Back");
        Assert.False(Shown(settings + "/Confirmer"));
        Assert.True(Shown(settings + "/Main"));

        Press("Use");
        Press("Use");
        Assert.True(SceneManager.GetSceneByName("Main menu").isLoaded);
        Assert.False(SceneManager.GetSceneByName("Room1").isLoaded);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(CommonBlocker.IsBlocked(CommonBlocks.CommonBlocker));
    }

    [Fact]
    public void AfterExitToTheMainMenuANewGamesSkillAndStatueShopsOpenCloseAndLeaveTheHeroFreeToMove()
    {
        Scenes.Register();
        SceneManager.LoadScene("Main menu");
        Settle();
        // The first game's Gameplay, with its shops, is left for the main menu.
        NewGame();
        Press("Exit", "MoveVertical+", "Use", "Use");
        NewGame();
        // Up, Right seven times and Down: room 2's checkpoint.
        Press(new[] { "MoveVertical+" }.Concat(Enumerable.Repeat("MoveHorizontal+", 7)).Append("MoveVertical-").ToArray());
        var checkpoint = HeroCell;

        // The merchant below opens the skill shop; after Back the hero steps up.
        Press("MoveVertical-");
        Assert.Equal(0f, Time.timeScale);
        Press("Back", "MoveVertical+");
        Assert.Equal(checkpoint + Vector2Int.up, HeroCell);
        // Right and Up poke the statues merchant: his shop opens; after Back the hero steps back left.
        Press("MoveHorizontal+", "MoveVertical+");
        Assert.Equal(0f, Time.timeScale);
        Press("Back", "MoveHorizontal-");
        Assert.Equal(checkpoint + Vector2Int.up, HeroCell);
        Assert.False(CommonBlocker.IsBlocked(CommonBlocks.Pause) || CommonBlocker.IsBlocked(CommonBlocks.HUD));
    }

    [Fact]
    public void UseItemAndMapOpenNothingUnderThePauseMenu()
    {
        LoadRoom();
        Settle();
        Press("Exit", "UseItem", "Map");
        Assert.True(Shown("Canvas/SettingsMenu/Settings/Main"));
        Assert.False(Shown("Canvas/Window/Armor") || Shown("Canvas/Window/Map"));
        Press("Back", "UseItem");
        Assert.False(Shown("Canvas/SettingsMenu/Settings/Main"));
        Assert.True(Shown("Canvas/Window/Armor/Highlight"));
    }
}
