using System.Linq;
using LordAmbermaze.DamageHandler;
using LordAmbermaze.Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>The monster's hits on the hero in the start's room 1 take the temporary hearts first, and a hit the
/// shield stops shows the block.</summary>
public class HeroHitsTests : RoomTest
{
    [Fact]
    public void TheMonstersHitTakesTheTemporaryHeartBeforeHp()
    {
        var hero = LoadRoom();
        var blue = hero.AddComponent<ParticleSystem>();
        Set(hero.GetComponent<PlayerDamageHandler>(), "_blueParticle", blue);
        // The shelf's temporary heart: a fourth heart after the three.
        PlayerState.AddOverHp(1);
        Assert.Equal(new[] { "1", "1", "1", "1" }, ScreensHudTests.Pips("Hearts"));

        // The monster comes up to the standing hero and strikes.
        HeroWaits();
        HeroWaits();
        HeroWaits();
        Assert.Equal((3f, 0f, true), (PlayerState.CurrentHp, PlayerState.OverHp, blue.isPlaying));
        Assert.Equal(new[] { "1", "1", "1", "off" }, ScreensHudTests.Pips("Hearts"));
    }

    [Fact]
    public void TheShieldSkillBlocksTheMonstersHit()
    {
        var hero = LoadRoom();
        HeroWaits();
        HeroWaits();
        Host.Press("Skill2");
        Settle();
        HeroWaits();
        Assert.Equal((3f, 1), (PlayerState.CurrentHp, PlayerState.CurrentMana));
        Assert.True(hero.transform.Find("ShieldEffect").GetComponent<Animator>().IsTriggerSet("show"));
    }
}
