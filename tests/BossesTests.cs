using System.Linq;
using LordAmbermaze;
using LordAmbermaze.Attackers;
using LordAmbermaze.Battle;
using LordAmbermaze.Behaviour;
using LordAmbermaze.Behaviour.BehaviourConditions;
using LordAmbermaze.Core;
using LordAmbermaze.Monsters;
using LordAmbermaze.Player;
using UnityEngine;
using WELSANIA.Core;
using Xunit;

/// <summary>Issue 7: the bosses, each in a room built as the start builds its room, taking their turns.</summary>
public class BossesTests : RoomTest
{
    private static Monster[] Alive(string name) =>
        Object.FindObjectsOfType<Monster>().Where(m => m.name == name && !m.IsDead).ToArray();

    [Fact]
    public void TheCactusBossHitRaisesItsWallAndSendsAMinionAndTheWallFallsWhenTheMinionDies()
    {
        var flower = MonsterPrefab<StayBehaviour>("Flower", unit => { unit.AddComponent<SimpleAttacker>(); unit.AddComponent<DeathEvent>(); });
        GameObject boss = null;
        Arena(9, 8, new Vector2Int(2, 2), room => boss = Stander<MTP_T_Cactus>("CactusBoss", room, new Vector2Int(3, 2), unit =>
        {
            Set(unit.GetComponent<Health>(), "_maxHealth", 6);
            unit.AddComponent<SimpleAttacker>();
            unit.AddComponent<MaxHpCondition>();
            var wall = Place("CactusWall", unit.transform, new Vector2Int(2, 3), Tags.Untagged).AddComponent<CactusWall>();
            var shield = Place("Shield", wall.transform, Vector2Int.zero, Tags.Wall);
            shield.AddComponent<BoxCollider2D>();
            shield.AddComponent<Animator>();
            shield.AddComponent<CactusShield>();
            var spawn = Place("Spawn", room, new Vector2Int(1, 6), Tags.Untagged);
            var cactus = unit.AddComponent<MTP_T_Cactus>();
            Set(cactus, "_minFlowerPrefab", flower);
            Set(cactus, "_horizontalGuns", new CarrotsGun[0]);
            Set(cactus, "_verticalGuns", new CarrotsGun[0]);
            Set(cactus, "_corners", new Transform[0]);
            Set(cactus, "_spawnPoses", new[] { spawn.transform });
        }));
        var wall = boss.GetComponentInChildren<CactusWall>();

        // Struck, the boss raises its wall at the end of the turn and a mini flower comes in its spawn area.
        Host.Press("MoveHorizontal+");
        Settle();
        Assert.True(wall.Active);
        Assert.True(wall.GetComponentInChildren<BoxCollider2D>().enabled);
        var minion = Assert.Single(Alive("Flower(Clone)"));
        var cell = Cell(minion.gameObject);
        Assert.InRange(cell.x, 1, 4);
        Assert.InRange(cell.y, 2, 6);
        Assert.True(Object.FindObjectOfType<BattleGround>().IsRegistered(minion));

        // The wall stands while the minion lives and falls at the end of the turn it dies in.
        HeroWaits();
        Assert.True(wall.Active);
        minion.Death(true);
        HeroWaits();
        Assert.False(wall.Active);
        Assert.False(wall.GetComponentInChildren<BoxCollider2D>().enabled);
    }
}
