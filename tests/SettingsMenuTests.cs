/*
 * Loads the main menu scene and drives its settings menu with simulated input, reading state
 * through scene paths. A panel counts as shown when GameObject.Find returns it, which only finds
 * active objects. Opening the menu sets timeScale to 0 and holds the common block, and closing it
 * restores both.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using WELSANIA.Core;
using Xunit;

public class SettingsMenuTests : EngineTest
{
    /// <summary>
    /// Three frames after each press let the menu read the input and react.
    /// </summary>
    private static void Press(string action)
    {
        Host.Press(action);
        Host.Frames(3);
    }

    private static bool Shown(string path) => GameObject.Find(path) != null;

    [Fact]
    public void TheMenuOpensPausesChangesAVolumeAppliesAndCloses()
    {
        Scenes.Register();
        SceneManager.LoadScene("Main menu");
        Host.Frames(3);
        const string settings = "Canvas/SettingsMenu/Settings";
        Assert.False(Shown(settings));
        Assert.Equal("Settings", GameObject.Find("Canvas/Menu/SettingsButton").GetComponent<TMPro.TMP_Text>().text);

        Press("Exit");
        Assert.False(Shown(settings));
        GameObject.Find("Canvas/Menu/SettingsButton").GetComponent<Button>().onClick.Invoke();
        Host.Frames(3);
        // The Audio entry on the main page is selected first, and pressing Up from it wraps round
        // to Exit.
        Assert.True(Shown(settings + "/Main/Audio/Selection"));
        Assert.Equal(0f, Time.timeScale);
        Assert.True(CommonBlocker.IsBlocked(CommonBlocks.CommonBlocker));

        Press("MoveVertical+");
        Assert.True(Shown(settings + "/Main/Exit/Selection"));
        Press("MoveVertical-");
        Press("Use");
        Assert.True(Shown(settings + "/Audio/Music/Selection"));
        var music = GameObject.Find(settings + "/Audio/Music").GetComponent<Slider>();
        Assert.Equal(1f, music.value);
        // Lowering the music slider below 1 brings up the Changed mark, which stays until the
        // change is applied.
        Press("MoveHorizontal-");
        Assert.True(music.value < 1f);
        Assert.True(Shown(settings + "/Changed"));

        // Two downs and Use apply the change: Changed hides and the slider value is stored as
        // MusicVolume.
        Press("MoveVertical-");
        Press("MoveVertical-");
        Press("Use");
        Assert.False(Shown(settings + "/Changed"));
        Assert.Equal(music.value, PlayerPrefs.GetFloat("MusicVolume"));

        Press("Back");
        Assert.True(Shown(settings + "/Main"));
        Press("Back");
        Assert.False(Shown(settings));
        Assert.Equal(1f, Time.timeScale);
        Assert.False(CommonBlocker.IsBlocked(CommonBlocks.CommonBlocker));
    }

    [Fact]
    public void AHeldBlockKeepsTheMenuFromReadingInput()
    {
        Scenes.Register();
        SceneManager.LoadScene("Main menu");
        Host.Frames(3);
        GameObject.Find("Canvas/Menu/SettingsButton").GetComponent<Button>().onClick.Invoke();
        // While the Dialog block is held, Back is ignored, and once it is released the same press
        // closes the menu.
        CommonBlocker.Block(CommonBlocks.Dialog);
        Press("Back");
        Assert.True(Shown("Canvas/SettingsMenu/Settings"));
        CommonBlocker.Unblock(CommonBlocks.Dialog);
        Press("Back");
        Assert.False(Shown("Canvas/SettingsMenu/Settings"));
    }
}
