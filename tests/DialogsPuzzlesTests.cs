/*
 * Drives the game's dialog, cutscene, challenge, puzzle, merchant-game, fishing and tutorial
 * components end to end inside a small arena built by the RoomTest base, feeding simulated input
 * through Host and advancing time or frames between checks. Private helpers assemble each
 * feature's object tree in code, mostly creating objects inactive, assigning fields through Set by
 * name and activating them last, so components wake with their references in place. Assertions
 * read shared global state: Storage counters and gold, CommonBlocker and room Blocker flags,
 * Animator parameters, and event counts from Listen. Several tests rebuild their arena a second
 * time to check that saved ids restore each feature's end state on a revisit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Febucci.UI;
using LordAmbermaze;
using LordAmbermaze.ActiveTiles;
using LordAmbermaze.Behaviour;
using LordAmbermaze.Challenges;
using LordAmbermaze.Core;
using LordAmbermaze.Core.Enums;
using LordAmbermaze.Cutscenes;
using LordAmbermaze.DamageHandler;
using LordAmbermaze.Depot;
using LordAmbermaze.Dialogs;
using LordAmbermaze.Interactions;
using LordAmbermaze.Market;
using LordAmbermaze.Monsters;
using LordAmbermaze.Monsters.MoveBehaviour;
using LordAmbermaze.Player;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using WELSANIA.Core;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>Cutscenes and their steps, dialogs and monologs, room challenges, the puzzles, the merchants' games,
/// fishing and the tutorial pop-ups.</summary>
public class DialogsPuzzlesTests : RoomTest
{
    /// <summary>
    /// Action names handed to Host.Press, each an input axis with its sign: Right is the positive
    /// horizontal move and Down the negative vertical one, so on the arena's grid Up raises a
    /// cell's y by one.
    /// </summary>
    private const string Right = "MoveHorizontal+", Left = "MoveHorizontal-", Up = "MoveVertical+", Down = "MoveVertical-";

    /// <summary>
    /// Read afresh on every access, so a value captured earlier, as gold at the start of the
    /// fishing test, stays fixed while this follows the store.
    /// </summary>
    private static float Gold => Storage.Instance.get(StorageType.Coins, ResType.Gold);
    /// <summary>
    /// Counters are keyed by string; the tests read claimed rewards, puzzle and fishing-spot ids,
    /// and keys made of an id plus "try" or "fail" through it, and untouched keys are asserted as
    /// 0.
    /// </summary>
    private static float Counter(string key) => Storage.Instance.get(StorageType.Counters, key);
    /// <summary>
    /// Loaded on each access. The tests expect its first replica to read "Take these coins,
    /// traveller." with a choice paying 5 gold and setting npc_gift to 1 once, then "Push the cone
    /// onto the slot."; the same asset serves the NPC, the cutscene's monolog and dialog, and every
    /// dialog variant.
    /// </summary>
    private static TextAsset NpcDialog => Resources.Load<TextAsset>("jsons/dialogs/NpcDialog");

    /// <summary>Presses an action for a frame and lets the turn or the text run on.</summary>
    private static void Press(string action, float seconds = 1f)
    {
        Host.Press(action);
        // The default second lets a move or a typed text finish; callers pass 0.1 s to inspect
        // state right after the press, before animations and typing end.
        Host.Run(seconds);
    }

    /// <summary>
    /// Listeners run in the order given, so a cutscene step such as reward then next_step claims
    /// before it advances.
    /// </summary>
    private static UnityEvent Calls(params UnityAction[] actions)
    {
        var e = new UnityEvent();
        foreach (var action in actions)
            e.AddListener(action);
        return e;
    }

    /// <summary>
    /// SetParent with worldPositionStays false keeps the new object's local position at zero, so it
    /// sits exactly on its parent.
    /// </summary>
    private static GameObject Child(string name, Transform parent)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>
    /// Like Child, but created with a RectTransform for the UI parts added afterwards, such as
    /// Image and TextMeshProUGUI.
    /// </summary>
    private static GameObject Ui(string name, Transform parent)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>The dialog window as the start's room builds it: a portrait, the text with its typewriter, the continue
    /// mark and the hold-to-skip button.</summary>
    private static DialogManager DialogWindow(Transform room)
    {
        // A one-pixel sprite serves as the portrait; it is given a name, listed in a
        // DialogImagesStorage on its own root object, and placed on the Character image.
        var portrait = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.one / 2f);
        portrait.name = "char1";
        Set(new GameObject("DialogImages").AddComponent<DialogImagesStorage>(), "sprites", new[] { portrait });
        var window = Ui("Dialog", room);
        window.AddComponent<Animator>();
        var press = window.AddComponent<PressButton>();
        // An empty highlight array leaves the hold-to-skip PressButton with no images to light
        // while Use is held.
        Set(press, "progressHighlights", new Image[0]);
        var content = Ui("Content", window.transform);
        var character = Ui("Character", content.transform);
        character.AddComponent<Image>().sprite = portrait;
        var text = Ui("Text", content.transform);
        var mesh = text.AddComponent<TextMeshProUGUI>();
        // The text animator shares the object with the mesh and the typewriter; the tests read
        // manager.TextAnimator's maxVisibleCharacters and allLettersShown to see how far typing
        // has got.
        text.AddComponent<TextAnimator_TMP>();
        var typewriter = text.AddComponent<TypewriterByCharacter>();
        // The manager is added after all its parts exist and then wired: TextMesh is public, the
        // other references are private fields set by name.
        var manager = window.AddComponent<DialogManager>();
        manager.TextMesh = mesh;
        Set(manager, "pressButton", press);
        Set(manager, "Content", content);
        Set(manager, "CharSpriteObject", character);
        // The continue mark lives at Content/Continue, the path the Continue helper looks up.
        Set(manager, "ContinueObj", Ui("Continue", content.transform));
        // Connects the typewriter's end-of-text event to the manager's OnTextShowed; the tests'
        // checks that the continue mark appears once every letter shows depend on this listener.
        typewriter.onTextShowed.AddListener(manager.OnTextShowed);
        return manager;
    }

    /// <summary>The window's show clip ends by calling OnDialogOpenEvent, as its animation does.</summary>
    private static void ShowClipEnds(DialogManager manager)
    {
        // The window's Animator has no controller, so no clip plays; asserting the show flag
        // proves the open was requested before the clip-end event is called by hand.
        Assert.True(manager.Anim.GetBool("show"));
        manager.OnDialogOpenEvent();
    }

    /// <summary>
    /// Depends on the child names DialogWindow gives; a renamed child would make Find return null
    /// and throw here.
    /// </summary>
    private static bool Continue(DialogManager manager) => manager.transform.Find("Content/Continue").gameObject.activeSelf;

    /// <summary>An NPC that talks when poked: the start's NPC with the dialog shipped under Resources.</summary>
    private static GameObject Npc(Transform room, Vector2Int cell)
    {
        // Kept inactive while DialogAction and DialogCharacter are added, so their wake-up runs
        // only after the dialog asset and the empty item list are set.
        var npc = Place("Npc", room, cell, Tags.Untagged);
        npc.SetActive(false);
        npc.AddComponent<Animator>();
        // A trigger collider on the NPC's cell; the first test relies on a step into that cell
        // reaching the NPC.
        npc.AddComponent<BoxCollider2D>().isTrigger = true;
        Set(npc.AddComponent<DialogAction>(), "dialog", NpcDialog);
        // An empty item list: the character offers no market items.
        Set(npc.AddComponent<DialogCharacter>(), "_items", new MarketItem[0]);
        npc.SetActive(true);
        return npc;
    }

    /// <summary>
    /// Adds the interaction parts under the Hero object the arena creates; the first test calls it
    /// so that a step into the NPC opens its dialog.
    /// </summary>
    private static void Pokes(Transform room)
    {
        var interactions = new GameObject("Interactions");
        interactions.transform.SetParent(room.Find("Hero"), false);
        interactions.AddComponent<InteractionsManager>();
        interactions.AddComponent<PokeInteractionAction>();
    }

    [Fact]
    public void APokedNpcTalksLetterByLetterAPressSkipsAndTheChoiceWhoseConditionHoldsPaysOnce()
    {
        // Filled inside the setup callback so the test body can reach the window after Arena
        // returns.
        DialogManager manager = null;
        Arena(7, 7, new Vector2Int(2, 2), room =>
        {
            manager = DialogWindow(room);
            Npc(room, new Vector2Int(3, 2));
            Pokes(room);
        });
        // Listen hands back a counter read at index 0, counting how many times its event has fired
        // since this call.
        var (opened, closed) = (Listen(EventList.DialogOpen), Listen(EventList.DialogClose));
        var text = manager.TextAnimator;

        // A step into the NPC pokes it: the window opens and play is held while it is open.
        Press(Right, 0.1f);
        // The hero at (2,2) moved toward the NPC at (3,2); a count of 1 shows the window opened
        // once.
        Assert.Equal(1, opened[0]);
        Assert.True(CommonBlocker.IsBlocked(CommonBlocks.LevelPlay));
        ShowClipEnds(manager);
        // Three frames after the show clip's end start the typewriter: of the first replica's 28
        // letters only 1 to 5 are visible, IsInProcess is true and the continue mark is off.
        Host.Frames(3);
        Assert.Equal("Take these coins, traveller.", manager.TextMesh.text);
        Assert.InRange(text.maxVisibleCharacters, 1, 5);
        Assert.True(manager.IsInProcess && !Continue(manager));

        // Use shows the whole text at once; the next Use takes the one choice whose condition holds, and its reward.
        Press("Use", 0.1f);
        Assert.True(!manager.IsInProcess && Continue(manager));
        // All 28 characters are visible at once, and the manager leaves its in-process state so
        // the continue mark shows.
        Assert.Equal("Take these coins, traveller.".Length, manager.TextMesh.maxVisibleCharacters);
        // Two seconds let the choice's reward apply and the second replica type out completely
        // before the checks below.
        Press("Use", 2f);
        // 5 gold and npc_gift 1 come from the choice the asset offers, whose condition holds on
        // this first talk.
        Assert.Equal((5f, 1f), (Gold, Counter("npc_gift")));
        Assert.Equal("Push the cone onto the slot.", manager.TextMesh.text);
        Assert.True(text.allLettersShown && Continue(manager));
        // The last Use closes the window: closed[0] becomes 1, LevelPlay is no longer blocked and
        // the show flag is cleared.
        Press("Use");
        Assert.Equal(1, closed[0]);
        Assert.False(CommonBlocker.IsBlocked(CommonBlocks.LevelPlay));
        Assert.False(manager.Anim.GetBool("show"));

        // Spoken to again, the paid choice's condition fails: the dialog has nothing to say and pays nothing.
        Press(Right, 0.1f);
        ShowClipEnds(manager);
        // One second after the show clip the second talk has closed by itself with no press: both
        // counts reach 2 and gold stays at 5.
        Host.Run(1f);
        Assert.Equal((2, 2), (opened[0], closed[0]));
        Assert.Equal(5f, Gold);

        // Use held for a second skips a dialog to its end along the first choices, claiming the replicas' rewards.
        manager.StartDialogByName(new TextAsset(@"{ ""dialog"": [ { ""id"": 1, ""choices"": [ { ""link"": 2 } ] },
            { ""id"": 2, ""reward"": [ { ""storage"": 0, ""key"": ""skipped"", ""value"": 1 } ], ""choices"": [ { ""link"": 0 } ] } ] }"));
        ShowClipEnds(manager);
        // Holding Use for 1.5 s starts the skip; in the inline dialog replica 1's first choice
        // links to 2, whose reward sets skipped and whose only choice links on to 0.
        Host.Hold("Use", 1.5f);
        Host.Run(0.8f);
        // 0.8 s after the hold the window is still open and nothing is paid: closed stays 2 and
        // skipped 0.
        Assert.Equal((2, 0f), (closed[0], Counter("skipped")));
        Host.Run(1f);
        // One more second finishes the skip: the third close, and skipped reaches 1, paid once
        // though replica 2 was only passed through by skipping.
        Assert.Equal((3, 1f), (closed[0], Counter("skipped")));
    }

    [Fact]
    public void UseHeldOnADialogWhoseFirstChoicesReachAReplicaWithoutChoicesClosesItUnblocksPlayAndPaysOnce()
    {
        DialogManager manager = null;
        Arena(7, 7, new Vector2Int(2, 2), room => manager = DialogWindow(room));
        var closed = Listen(EventList.DialogClose);

        // Replica 2, the end of the first choices, has no choices at all.
        manager.StartDialogByName(new TextAsset(@"{ ""dialog"": [ { ""id"": 1, ""choices"": [ { ""link"": 2 } ] },
            { ""id"": 2, ""reward"": [ { ""storage"": 0, ""key"": ""skipped"", ""value"": 1 } ] } ] }"));
        ShowClipEnds(manager);
        // The same hold as in the first test, but replica 2 offers no choice to follow.
        Host.Hold("Use", 1.5f);
        Host.Run(2f);
        // Within two seconds of the hold the dialog closes exactly once and skipped reads 1, so
        // the reward on a choiceless last replica is still claimed.
        Assert.Equal((1, 1f), (closed[0], Counter("skipped")));
        // Play and the window are both released: the LevelPlay block is gone and the show flag is
        // off.
        Assert.False(CommonBlocker.IsBlocked(CommonBlocks.LevelPlay) || manager.Anim.GetBool("show"));
    }

    /// <summary>The monolog's animation: showing a part ends with onShowNext; "show_next" hides the part (onHidePrev) and
    /// shows the next.</summary>
    private class MonologClips : MonoBehaviour
    {
        /// <summary>
        /// Last seen value of the Animator's show flag, so an opening is reported once rather than
        /// on every frame the flag stays true.
        /// </summary>
        private bool _shown;

        /// <summary>
        /// LateUpdate runs after every Update of the frame, so a trigger or flag the manager set
        /// this frame is seen before it ends. When show turns true, _shown flips and onShowNext is
        /// sent; when show turns false, _shown flips back silently, because the assignment inside
        /// the condition then yields false.
        /// </summary>
        private void LateUpdate()
        {
            var anim = GetComponent<Animator>();
            // The trigger is reset before the messages so it is handled once, and onHidePrev goes
            // before onShowNext so the old part hides first. SendMessage reaches every component
            // on this object, the MonologManager among them.
            if (anim.IsTriggerSet("show_next"))
            {
                anim.ResetTrigger("show_next");
                SendMessage("onHidePrev");
                SendMessage("onShowNext");
            }
            else if (anim.GetBool("show") != _shown && (_shown = !_shown))
                SendMessage("onShowNext");
        }
    }

    /// <summary>
    /// The text is a world-space TextMeshPro, not the UI kind, under a RectTransform child; the
    /// cutscene test reads it with GetComponentInChildren&lt;TextMeshPro&gt;.
    /// </summary>
    private static MonologManager Monolog(Transform room)
    {
        var monolog = Child("Monolog", room);
        monolog.AddComponent<Animator>();
        monolog.AddComponent<MonologClips>();
        Ui("Text", monolog.transform).AddComponent<TextMeshPro>();
        return monolog.AddComponent<MonologManager>();
    }

    /// <summary>
    /// The object is made inactive before AddComponent, so the component's Awake and OnEnable wait
    /// for On or SetActive and the caller can fill its fields first. Without a name the object
    /// takes the type's name, for example "MonologAction".
    /// </summary>
    private static T Part<T>(Transform parent, string name = null) where T : Component
    {
        var go = new GameObject(name ?? typeof(T).Name);
        go.transform.SetParent(parent, false);
        go.SetActive(false);
        return go.AddComponent<T>();
    }

    /// <summary>
    /// Activating the object runs the component's wake-up with its fields already set; the
    /// component is returned for chaining, as in return On(challenge).
    /// </summary>
    private static T On<T>(T part) where T : Component
    {
        part.gameObject.SetActive(true);
        return part;
    }

    [Fact]
    public void ATimedEventStartsACutsceneWhoseStepsRunInTurnHoldingPlayAndPayingAtTheEnd()
    {
        DialogManager dialogs = null;
        MonologManager monolog = null;
        GameObject walker = null, portal = null, boss = null, crystal = null;
        WaitAndDo timer = null;
        Arena(7, 7, new Vector2Int(2, 2), room =>
        {
            dialogs = DialogWindow(room);
            monolog = Monolog(room);
            new GameObject("StartCutscenes").AddComponent<LordAmbermaze.UI.Tutor.StartCutscenesManager>().transform.SetParent(room, false);
            // The walker starts at (4,5); the move and strike steps act on it.
            walker = Place("Walker", room, new Vector2Int(4, 5), Tags.Untagged);
            walker.AddComponent<Mover>();
            // The cutscene object comes inactive from Part, and each step is a component on an
            // inactive child of it, so nothing wakes until the loop below.
            var cutscene = Part<CutsceneManager>(room, "Cutscene");
            var steps = cutscene.transform;
            var reward = Part<EventReward>(steps);
            // First step: claims cut:reward and, with the flag set next, raises
            // StopWatchingRomance, counted in romance.
            Set(reward, "_reward", new Reward("cut:reward"));
            Set(reward, "StopWatchingRomance", true);
            // The monolog step speaks the NPC dialog through the Monolog window built above.
            var say = Part<MonologAction>(steps);
            (say.monolog, say.monologManager) = (NpcDialog, monolog);
            var talk = Part<DialogAction>(steps);
            Set(talk, "dialog", NpcDialog);
            // Marks the talk as the cutscene's own; the test expects the dialog's close to end the
            // step.
            Set(talk, "cutsceneDialog", true);
            var move = Part<MoveByAction>(steps);
            // Two cells down: from (4,5) to (4,3).
            Set(move, "_vector", new Vector2(0, -2));
            Set(move, "_moveableCutsene", walker);
            var show = Part<ShowPortal>(steps);
            // The portal collider is a child of the ShowPortal object, whose Animator receives the
            // show flag; the test checks both.
            portal = Child("PortalCollider", show.transform);
            show.gameObject.AddComponent<Animator>();
            Set(show, "_portalCollider", portal);
            var strike = Part<AttackDirection>(steps);
            // A vector three cells long, yet the test expects the walker to move one cell, from
            // (4,3) to (4,2).
            Set(strike, "_vector", new Vector2(0, -3));
            Set(strike, "_moveableObj", walker);
            var skill = Part<SkillReward>(steps);
            Set(skill, "_reward", new Reward("cut:skill"));
            Set(skill, "cutsceneDialog", true);
            // The light-reward shower lives in the room, outside the cutscene; its Sprite child
            // starts hidden and is the crystal the skill step shows.
            var shower = Part<LordAmbermaze.DropRewards.LightRewardSprite>(room, "LightReward");
            crystal = Look(shower.transform, "Sprite", false).gameObject;
            Set(shower, "random_sprite", crystal);
            Set(shower, "crystal_anim", Child("Crystal", shower.transform));
            On(shower);
            boss = Place("Boss", room, new Vector2Int(2, 4), Tags.Untagged);
            boss.AddComponent<TeleportBoss>();
            // Minions are made from a prefab with MoveToPlayerBehaviour and placed around the
            // boss's transform; the test finds four, one on each side of (2,4).
            var minions = Part<MonsterAroundCreator>(steps);
            Set(minions, "_monsterPrefab", MonsterPrefab<MoveToPlayerBehaviour>("Minion", _ => { }));
            Set(minions, "_targetTransform", boss.transform);
            // The minion and boss-hide steps raise their events by name through this EventTrigger.
            var trigger = cutscene.gameObject.AddComponent<EventTrigger>();
            // Nine steps, each one UnityEvent the cutscene runs. Steps that also call next_step
            // advance at once; the wait step advances after 0.5 s; the monolog, dialog, move and
            // skill steps have no next_step here, so the test relies on each ending itself.
            cutscene.events = new[]
            {
                Calls(reward.Execute, cutscene.next_step), Calls(() => cutscene.wait_time(0.5f)), Calls(say.Execute), Calls(talk.Execute),
                Calls(move.Execute), Calls(strike.Execute, cutscene.next_step), Calls(skill.Execute),
                Calls(() => trigger.TriggerEvent("CreateMinionsBossCutscene"), () => trigger.TriggerEvent("BossHideCutscene"), cutscene.next_step),
                Calls(show.Show, cutscene.next_step),
            }.Select(e => new CustomUnityEvent { event_ = e }).ToList();
            // Claimed when the last step ends; the test reads cut:finish and cut:after as 1 each.
            cutscene.FinishBaseReward = new BaseReward[] { new Reward("cut:finish") };
            cutscene.FinishAfterBaseReward = new BaseReward[] { new Reward("cut:after") };
            // GetComponentsInChildren includes the cutscene's own transform, so the cutscene and
            // all nine step objects wake together, only after every field and event is wired.
            foreach (var part in steps.GetComponentsInChildren<Transform>(true))
                part.gameObject.SetActive(true);

            // A timer raises an event; the event's listener tests the condition the timer set and queues the cutscene.
            var starter = Part<OnConditionDo>(room, "Starter");
            (starter.onStart, starter.Conditions, starter.event_) = (false, new[] { new Condition("cut:go") }, Calls(cutscene.Execute));
            // Listens for cut:start, tests cut:go, and on success calls the starter's check, which
            // runs the cutscene once its own cut:go condition holds.
            var onEvent = Part<OnEventDo>(room, "OnEvent");
            Set(onEvent, "_eventName", "cut:start");
            (onEvent.Conditions, onEvent.event_) = (new[] { new Condition("cut:go") }, Calls(starter.check));
            timer = Part<WaitAndDo>(room, "Timer");
            // The timer claims cut:go before raising cut:start, so the condition already holds
            // when the listener checks it.
            Set(timer, "_event", Calls(() => new Reward("cut:go").Claim(), () => EventManager.TriggerEvent("cut:start")));
            // Both listeners wake in setup; the timer is woken later by the test so its countdown
            // starts from a known moment.
            starter.gameObject.SetActive(true);
            onEvent.gameObject.SetActive(true);
        });
        var cut = Object.FindObjectOfType<CutsceneManager>();
        // The room root is named Room; its Blocker carries the Cutscene block.
        var blocker = GameObject.Find("Room").GetComponent<Blocker>();
        var (romance, finished) = (Listen("StopWatchingRomance"), Listen("StartCutsceneStepFinished"));

        timer.gameObject.SetActive(true);
        Host.Run(0.5f);
        Assert.False(cut.active);
        // Inactive at 0.5 s, active by 1.5 s: the timer's delay falls between the two.
        Host.Run(1f);
        Assert.True(cut.active && blocker.IsBlocked(Blocks.Cutscene) && CommonBlocker.IsBlocked(CommonBlocks.Puzzle));
        // The first step has run: cut:reward is 1 and StopWatchingRomance fired once.
        Assert.Equal((1f, 1), (Counter("cut:reward"), romance[0]));

        // After the wait the monolog speaks part by part; Use moves it on, and its end is the step's end.
        Host.Run(0.5f);
        // After the 0.5 s wait the monolog shows the asset's first replica; one Use moves it to
        // the second.
        Assert.Equal("Take these coins, traveller.", monolog.GetComponentInChildren<TextMeshPro>().text);
        Press("Use", 0.2f);
        Assert.Equal("Push the cone onto the slot.", monolog.GetComponentInChildren<TextMeshPro>().text);
        Press("Use", 0.2f);

        // The dialog step: its close ends the step.
        ShowClipEnds(dialogs);
        // Two Uses with two seconds each play the NPC dialog through as in the first test and the
        // third closes it; the 5 gold is its choice's reward.
        Press("Use", 2f);
        Press("Use", 2f);
        Press("Use", 0.1f);
        Assert.Equal(5f, Gold);
        Assert.False(dialogs.Anim.GetBool("show"));

        // The walker goes down two cells, a step each 0.4 s, and strikes down: a cell, whatever the vector's length. The
        // hero holds the skill's crystal up, and its end pays.
        Host.Run(1.2f);
        // From (4,5): two cells down to (4,3), then the strike moves one more to (4,2); 1.2 s
        // covers the two 0.4 s steps and the strike.
        Assert.Equal(new Vector2Int(4, 2), Cell(walker));
        // While the crystal is held up the skill reward is not yet paid; one more second ends the
        // hold and pays it.
        Assert.True(crystal.activeSelf && Counter("cut:skill") == 0f);
        Host.Run(1f);
        Assert.False(crystal.activeSelf);
        Assert.Equal(1f, Counter("cut:skill"));

        // The boss calls a minion to each side of him, fighters of the room, and teleports away; the portal shows; the last
        // step ends the cutscene.
        var called = Object.FindObjectsOfType<Monster>().Select(m => Cell(m.gameObject)).OrderBy(c => c.x * 10 + c.y);
        // Sorted by x*10+y, which for these small cells orders by x then y: (1,4)=14, (2,3)=23,
        // (2,5)=25, (3,4)=34.
        Assert.Equal(new[] { new Vector2Int(1, 4), new Vector2Int(2, 3), new Vector2Int(2, 5), new Vector2Int(3, 4) }, called);
        // With the minions in the room the battle manager's IsSave reads false.
        Assert.False(GameObject.Find("Room").GetComponent<LordAmbermaze.Battle.IBattleManager>().IsSave());
        Host.Run(1.5f);
        // The boss is hidden and its TeleportBoss id marked used.
        Assert.True(!boss.activeSelf && boss.GetComponent<TeleportBoss>().used_id());
        Assert.True(portal.activeSelf && portal.transform.parent.GetComponent<Animator>().GetBool("show"));
        // Every hold is lifted after the last step: the cutscene is inactive and both the room's
        // Cutscene block and the common Puzzle block are gone.
        Assert.False(cut.active || blocker.IsBlocked(Blocks.Cutscene) || CommonBlocker.IsBlocked(CommonBlocks.Puzzle));
        // Each finish reward is paid once, and StartCutsceneStepFinished fired once.
        Assert.Equal((1f, 1f, 1), (Counter("cut:finish"), Counter("cut:after"), finished[0]));
    }

    /// <summary>A room challenge as a level holds one: the rule's conditions on it, a sign with the rule's text and a chest.</summary>
    private static Challenge RoomChallenge(Transform room, string name, ChallengeType type, int limit = 10)
    {
        // Stays inactive until On at the end, so the challenge wakes with its sign, chest and
        // conditions in place.
        var challenge = Part<Challenge>(room, name);
        var sign = Child("Sign", challenge.transform);
        var text = Ui("Text", sign.transform);
        text.AddComponent<TextMeshProUGUI>();
        // The sign's text carries a ChallengeDescriptor; the tests read the text for the rule and
        // for the moves or attacks left.
        text.AddComponent<ChallengeDescriptor>();
        var chest = Child("Chest", challenge.transform);
        chest.AddComponent<Animator>();
        // The test expects the crystal to come out of this chest once the open clip's end is
        // called.
        Child("Drop", chest.transform).AddComponent<LordAmbermaze.DropRewards.ChestDropReward>();
        chest.AddComponent<ChallengeChest>();
        Set(challenge, "_challengeType", type);
        Set(challenge, "_descriptorObj", text);
        Set(challenge, "_table", sign.transform);
        // All three condition components go on every challenge whatever its type, and limit feeds
        // both _maxSteps and _maxAttacks, 10 by default.
        challenge.gameObject.AddComponent<LordAmbermaze.Challenges.Conditions.ChallengeEventCondition>();
        Set(challenge.gameObject.AddComponent<LordAmbermaze.Challenges.Conditions.KillWithStepsCondition>(), "_maxSteps", limit);
        Set(challenge.gameObject.AddComponent<LordAmbermaze.Challenges.Conditions.KillWithLimitedAttack>(), "_maxAttacks", limit);
        return On(challenge);
    }

    /// <summary>
    /// GameObject.Find skips inactive objects, so this returns null once the sign's text is hidden
    /// or removed, as after the no-damage challenge pays. The path assumes the room root is named
    /// Room.
    /// </summary>
    private static string Sign(string challenge) => GameObject.Find($"Room/{challenge}/Sign/Text")?.GetComponent<TextMeshProUGUI>().text;
    private static Animator Chest(string challenge) => GameObject.Find($"Room/{challenge}/Chest").GetComponent<Animator>();
    /// <summary>
    /// Calls what the chest's open clip would call at its end.
    /// </summary>
    private static void Opened(string challenge) => Chest(challenge).GetComponent<ChallengeChest>().OnOpened();

    /// <summary>A monster that stands still and falls to two hits.</summary>
    private static GameObject Target(Transform room, Vector2Int cell)
    {
        // Tagged Enemy and kept inactive while its parts are added; two health points mean the
        // second strike kills it.
        var target = Unit("Target", room, cell, Tags.Enemy);
        target.SetActive(false);
        target.AddComponent<Animator>();
        target.AddComponent<LordAmbermaze.Animations.AnimationManager>();
        target.AddComponent<AnimColorDamageHandler>();
        Set(target.AddComponent<Health>(), "_maxHealth", 2);
        target.AddComponent<CharacterEngine>();
        target.AddComponent<Monster>();
        target.SetActive(true);
        return target;
    }

    [Fact]
    public void ChallengesFailOnTheirForbiddenActOrSpentLimitAndPayOnAClearedRoomAndARevisitRestoresThem()
    {
        // A local function so the same room can be built again later, as a revisit reading what
        // was saved.
        void Room() => Arena(7, 7, new Vector2Int(2, 2), room =>
        {
            Target(room, new Vector2Int(3, 2));
            RoomChallenge(room, "NoAttack", ChallengeType.NoAttack);
            RoomChallenge(room, "NoDamage", ChallengeType.NoTakeDamage);
            RoomChallenge(room, "Steps", ChallengeType.KillWithSteps, 2);
            RoomChallenge(room, "Attacks", ChallengeType.LimitedAttacks, 1);
        });
        Room();
        Assert.Equal("Don't attack", Sign("NoAttack"));
        // The step sign shows the limit of 2 passed in, the attack sign its limit of 1.
        Assert.Equal("Kill them all in time\nMoves left: 2", Sign("Steps"));
        Assert.Equal("Kill them all with few strikes\nAttacks left: 1", Sign("Attacks"));

        // Each finished turn is a move spent: the second one fails the step challenge, its sign struck through.
        Press(Up);
        // Up from (2,2) ends a turn: moves left drop from 2 to 1.
        Assert.Equal("Kill them all in time\nMoves left: 1", Sign("Steps"));
        // Down back to (2,2) spends the second move with the target still standing, so the
        // challenge fails and its text is struck through.
        Press(Down);
        Assert.True(Chest("Steps").IsTriggerSet("fail"));
        Assert.Equal("<s>Kill them all in time</s>", Sign("Steps"));

        // The strike fails the no-attack challenge; the second one kills and clears the room, yet counts first: one
        // strike too many fails the attack limit, and the no-damage challenge pays.
        Press(Right);
        // Hero at (2,2), target at (3,2): Right strikes instead of moving, spending the one attack
        // allowed.
        Assert.Equal("Kill them all with few strikes\nAttacks left: 0", Sign("Attacks"));
        // The second strike takes the target's last hit point and clears the room, but is counted
        // as an attack first, so the limit of 1 is exceeded.
        Press(Right);
        foreach (var lost in new[] { "NoAttack", "Attacks" })
            Assert.True(Chest(lost).IsTriggerSet("fail") && !Chest(lost).IsTriggerSet("open"));
        Assert.True(Chest("NoDamage").IsTriggerSet("open") && !Chest("NoDamage").IsTriggerSet("fail"));
        // Only the no-damage challenge passes, so the pass counter reads 1.
        Assert.Equal(1f, Counter(CommonCounters.LevelChallengePass));
        Assert.Null(Sign("NoDamage"));

        // The open clip's end gives the crystal once, play held while the hero holds it up.
        Opened("NoDamage");
        // A second call pays nothing more: one crystal in total.
        Opened("NoDamage");
        Assert.True(CommonBlocker.IsBlocked(CommonBlocks.OpeningChest));
        // Two seconds end the hold-up, and the OpeningChest block is lifted.
        Host.Run(2f);
        Assert.Equal(1f, Counter(ResType.Crystal));
        Assert.False(CommonBlocker.IsBlocked(CommonBlocks.OpeningChest));

        // Back in the room, each challenge shows how it ended and listens no more.
        Room();
        // On the revisit the end states come back as Animator flags instead of triggers fired
        // again.
        Assert.True(Chest("NoAttack").GetBool("failed") && Chest("Steps").GetBool("failed") && Chest("Attacks").GetBool("failed"));
        Assert.True(Chest("NoDamage").GetBool("open"));
        // Opening the restored chest again pays no second crystal.
        Opened("NoDamage");
        Host.Run(2f);
        Assert.Equal(1f, Counter(ResType.Crystal));
        // A move in the restored room spends and fails nothing: the pass counter stays 1 and no
        // fail trigger is set.
        Press(Up);
        Assert.Equal(1f, Counter(CommonCounters.LevelChallengePass));
        Assert.False(Chest("NoDamage").IsTriggerSet("fail"));
    }

    /// <summary>A cone of the cone puzzle: five hit points, a hit pushes it a cell away, its collider presses slots.</summary>
    private static GameObject Cone(GameObject cone)
    {
        // The same parts go on the sokoban's prefab and on the cone placed in the room, so the
        // prefab matches the placed cone.
        foreach (var part in new[] { typeof(Animator), typeof(LordAmbermaze.Animations.AnimationManager), typeof(AnimColorDamageHandler) })
            cone.AddComponent(part);
        Set(cone.AddComponent<Health>(), "_maxHealth", 5);
        foreach (var part in new[] { typeof(MoveOnHit), typeof(MoveAttackBehaviour), typeof(CharacterEngine), typeof(ConeBall) })
            cone.AddComponent(part);
        // Find expects a BattleCollider child on the given object; the prefab gets one during
        // setup.
        cone.transform.Find("BattleCollider").gameObject.AddComponent<ConeCollider>();
        return cone;
    }

    private static GameObject Tile<T>(Transform parent, string name, Vector2Int cell, params Type[] parts) where T : TileButton
    {
        // Placed on the cell with a trigger collider, then any extra parts, then the button type T
        // last.
        var tile = Place(name, parent, cell, Tags.Untagged);
        tile.AddComponent<BoxCollider2D>().isTrigger = true;
        foreach (var part in parts)
            tile.AddComponent(part);
        tile.AddComponent<T>();
        return tile;
    }

    private static GameObject PuzzleChest(Transform puzzle)
    {
        // The chest a puzzle opens or fails: an Animator for its open, fail and restored flags and
        // a ChallengeChest.
        var chest = Child("Chest", puzzle);
        chest.AddComponent<Animator>();
        chest.AddComponent<ChallengeChest>();
        return chest;
    }

    /// <summary>A floor button a puzzle reads, with its look, pressed by calling its trigger as the tile does.</summary>
    private static T PuzzleButton<T>(Transform puzzle, string name) where T : Component
    {
        // The TileButton's _highlight is a Highlight child, whose active flag Lit reads.
        var button = Child(name, puzzle);
        button.AddComponent<Animator>();
        var tile = button.AddComponent<TileButton>();
        Set(tile, "_highlight", Child("Highlight", button.transform));
        // The puzzle's own part shares the object with the TileButton; the tests reach it through
        // IButtonTrigger.
        return button.AddComponent<T>();
    }

    /// <summary>
    /// True while the button's Highlight child is active, as during the colour sequence or after a
    /// shape tile is chosen.
    /// </summary>
    private static bool Lit(Component button) => button.transform.Find("Highlight").gameObject.activeSelf;

    [Fact]
    public void PuzzlesCountTheirTriesFailOrPayAndASavedIdRestoresThem()
    {
        // Counts of right and wrong solutions across all three puzzles.
        var (right, wrong) = (Listen(EventList.PuzzleSolveRight), Listen(EventList.PuzzleSolveWrong));
        ColorPuzzle colors = null;
        FormPuzzle forms = null;
        // The hero starts at (3,2), right under the cone at (3,3).
        void Room() => Arena(7, 7, new Vector2Int(3, 2), room =>
        {
            var sokoban = Part<Sokoban>(room, "Sokoban");
            // The cone prefab is tagged Enemy on both the root and its BattleCollider child.
            var prefab = Host.CreatePrefab("Cone");
            prefab.tag = Tags.Enemy;
            var collider = Child("BattleCollider", prefab.transform);
            collider.tag = Tags.Enemy;
            collider.AddComponent<BoxCollider2D>().isTrigger = true;
            collider.AddComponent<LordAmbermaze.BattleColliders.BattleCollider>();
            sokoban.prefab = Cone(prefab);
            // The cone at (3,3); the slot goes to (5,3) and the refresh tile to the hero's left at
            // (2,2).
            Cone(Unit("Cone", sokoban.transform, new Vector2Int(3, 3), Tags.Enemy));
            Tile<SokobanTileButton>(sokoban.transform, "Slot", new Vector2Int(5, 3), typeof(SokobanSlot));
            Tile<TileButton>(sokoban.transform, "Refresh", new Vector2Int(2, 2), typeof(SokobanRefreshButton));
            PuzzleChest(sokoban.transform);
            On(sokoban);

            colors = Part<ColorPuzzle>(room, "Colors");
            // Test difficulty and two tries; each try has its own SpriteRenderer mark, greyed with
            // the material named Grayscale when spent.
            Set(colors, "difficulty", ColorPuzzleDifficulty.Test);
            Set(colors, "maxTries", 2);
            Set(colors, "triesRenderer", new[] { 0, 1 }.Select(i => Child("Try" + i, colors.transform).AddComponent<SpriteRenderer>()).ToArray());
            Set(colors, "grayscale", new Material { name = "Grayscale" });
            Set(colors, "monologue", Child("Monologue", colors.transform));
            // Three colour buttons, named after their colours, which also serve as the puzzle's
            // example buttons.
            var buttons = new[] { PuzzleColor.pink, PuzzleColor.blue, PuzzleColor.red }.Select(c =>
            {
                var button = PuzzleButton<ColorButton>(colors.transform, c.ToString());
                button.color = c;
                return button;
            }).ToArray();
            Set(colors, "exampleColorButtons", buttons);
            // The starter holds the manager it starts.
            PuzzleButton<ColorPuzzleStarter>(colors.transform, "Start")._manager = colors;
            PuzzleChest(colors.transform);
            On(colors);

            forms = Part<FormPuzzle>(room, "Forms");
            // Two tries and no try marks.
            Set(forms, "maxTries", 2);
            Set(forms, "triesRenderer", new SpriteRenderer[0]);
            foreach (var (field, name) in new[] { ("monologue", "Monologue"), ("character", "Character"), ("button_start", "StartButton") })
                Set(forms, field, Child(name, forms.transform));
            // Both the Character and the StartButton get TeleportDepature; after a failed puzzle
            // the revisit expects the Character gone.
            forms.transform.Find("Character").gameObject.AddComponent<TeleportDepature>();
            forms.transform.Find("StartButton").gameObject.AddComponent<TeleportDepature>();
            foreach (var name in new[] { "A", "B", "Wrong" })
                PuzzleButton<FormButton>(forms.transform, name).isSolution = name != "Wrong";
            PuzzleButton<FormPuzzleStarter>(forms.transform, "Start")._manager = forms;
            PuzzleChest(forms.transform);
            On(forms);
        });
        Room();
        var cone = GameObject.Find("Room/Sokoban/Cone");
        // Ids taken from the first build: each puzzle's pass counter is keyed by its id, its try
        // and fail counts by the id plus a suffix.
        var (sokobanId, colorsId, formsId) = (GameObject.Find("Room/Sokoban").GetComponent<Sokoban>().ID, colors.ID, forms.ID);
        // Presses a puzzle's button by calling IButtonTrigger.OnTrigger directly instead of
        // walking onto it.
        IButtonTrigger Button(Component puzzle, string name) => puzzle.transform.Find(name).GetComponent<IButtonTrigger>();

        // The cone puzzle: a hit pushes the cone away from its slot; the refresh button puts it back; two hits push it home.
        Press(Up);
        // Up hits the cone above the hero, pushing it from (3,3) to (3,4).
        Assert.Equal(new Vector2Int(3, 4), Cell(cone));
        Press(Left);
        // Left moves the hero onto the refresh tile at (2,2), and the cone is back on (3,3).
        Assert.Equal(new Vector2Int(3, 3), Cell(cone));
        // Up takes the hero to (2,3); the first Right hits the cone from (3,3) to (4,3), the
        // second walks the hero to (3,3), the third hits the cone onto the slot at (5,3).
        foreach (var step in new[] { Up, Right, Right, Right })
            Press(step);
        Assert.Equal(1, right[0]);
        // A cone on its slot dies, the chest opens, and the sokoban's id counter and PuzzlePass
        // both reach 1.
        Assert.True(cone.GetComponent<ConeBall>().IsDead);
        Assert.True(GameObject.Find("Room/Sokoban/Chest").GetComponent<Animator>().IsTriggerSet("open"));
        Assert.Equal((1f, 1f), (Counter(sokobanId), Counter(CommonCounters.PuzzlePass)));

        // The colour puzzle shows its sequence; a wrong colour costs a try and greys its mark; the right sequence pays.
        Button(colors, "Start").OnTrigger();
        // Two frames into the shown sequence, pink, its first colour, is lit.
        Host.Frames(2);
        Assert.True(Lit(colors.transform.Find("pink")));
        // Five seconds let the sequence finish before any input.
        Host.Run(5f);
        // Blue where pink is due costs a try: the id's try counter reads 1.
        Button(colors, "blue").OnTrigger();
        Assert.Equal(1f, Counter(colorsId + "try"));
        // Of the two marks only the second, Try1, takes the Grayscale material.
        Assert.Equal(new[] { false, true }, new[] { "Try0", "Try1" }.Select(t => colors.transform.Find(t).GetComponent<SpriteRenderer>().sharedMaterial.name == "Grayscale"));
        Button(colors, "Start").OnTrigger();
        // The Test difficulty's sequence: pink, blue, pink, red.
        foreach (var color in new[] { "pink", "blue", "pink", "red" })
            Button(colors, color).OnTrigger();
        Assert.True(colors.transform.Find("Chest").GetComponent<Animator>().IsTriggerSet("open"));
        // Right solves reach 2 with the sokoban's, and PuzzlePass counts 2 puzzles.
        Assert.Equal((2, 1f, 2f), (right[0], Counter(colorsId), Counter(CommonCounters.PuzzlePass)));

        // The shape puzzle: a tile off the shape is a spent try; with none left the puzzle fails.
        Button(forms, "Start").OnTrigger();
        Button(forms, "A").OnTrigger();
        Button(forms, "Wrong").OnTrigger();
        // The wrong tile also clears A's highlight.
        Assert.False(Lit(forms.transform.Find("A")));
        Button(forms, "Start").OnTrigger();
        // The second Wrong spends the last of the 2 tries: one wrong solve, try counter 2, fail
        // counter 1, and the chest's fail trigger.
        Button(forms, "Wrong").OnTrigger();
        Assert.Equal((1, 2f, 1f), (wrong[0], Counter(formsId + "try"), Counter(formsId + "fail")));
        Assert.True(forms.transform.Find("Chest").GetComponent<Animator>().IsTriggerSet("fail"));

        // Back in the room each puzzle shows how it ended: the cone puzzle's cone and slot are gone.
        Room();
        // Two frames let the rebuilt puzzles read their saved ids.
        Host.Frames(2);
        // The slot is not found; GameObject.Find misses inactive objects as well as destroyed
        // ones.
        Assert.Null(GameObject.Find("Room/Sokoban/Slot"));
        Assert.True(GameObject.Find("Room/Sokoban/Chest").GetComponent<Animator>().GetBool("open"));
        Assert.True(colors.transform.Find("Chest").GetComponent<Animator>().GetBool("open"));
        Assert.True(forms.transform.Find("Chest").GetComponent<Animator>().GetBool("failed"));
        Assert.False(forms.transform.Find("Character").gameObject.activeSelf);
    }

    private static MonologAction Remark(Transform parent, MonologManager monolog)
    {
        // A MonologAction named Remark speaking through the given Monolog; no text asset is set
        // here.
        var action = Child("Remark", parent).AddComponent<MonologAction>();
        action.monologManager = monolog;
        return action;
    }

    private static GameObject Leaver(Transform parent, string name, Vector2Int cell)
    {
        // The merchant and the chests get TeleportDepature; the tests expect them gone after their
        // game ends.
        var go = Place(name, parent, cell, Tags.Untagged);
        go.AddComponent<TeleportDepature>();
        return go;
    }

    private static SpriteRenderer Look(Transform parent, string name, bool active = true)
    {
        // Starts fully transparent white: the shell test treats a look with alpha above 0 as
        // shown.
        var look = Child(name, parent);
        look.SetActive(active);
        var sprite = look.AddComponent<SpriteRenderer>();
        sprite.color = new Color(1, 1, 1, 0);
        return sprite;
    }

    /// <summary>A shell game: three chests a step apart from the first cell, each paying as a simple chest, the coins' and
    /// the bomb's looks, and the merchant.</summary>
    private static Naperstki ShellGame(Transform room, string name, MonologAction remark, Vector2Int first, Vector2Int step, Vector2Int merchant)
    {
        // Easy difficulty. Chests sit at first + step*i: the Shells game's at (1,5), (2,5), (3,5),
        // the Prize game's at (4,3), (4,4), (4,5).
        var shells = Part<Naperstki>(room, name);
        shells.difficulty = FishingDifficulty.Easy;
        shells.merchant = Leaver(shells.transform, "Merchant", merchant);
        shells.chests = Enumerable.Range(0, 3).Select(i =>
        {
            var chest = Leaver(shells.transform, "Chest" + (i + 1), first + step * i);
            // Each chest's Drop pays as a simple chest.
            Child("Drop", chest.transform).AddComponent<LordAmbermaze.DropRewards.ChestDropReward>().chestType = LordAmbermaze.DropRewards.ChestType.simple;
            return chest.transform;
        }).ToArray();
        // The coins and bomb looks are children of each chest, so they move with it through the
        // shuffle.
        shells.coins = shells.chests.Select(c => Look(c, "Coins")).ToArray();
        shells.bombs = shells.chests.Select(c => Look(c, "Bomb")).ToArray();
        shells.dropper = Look(shells.transform, "Dropper", false);
        shells.action = remark;
        return On(shells);
    }

    /// <summary>The gold the hero holds and the coins lying in the room.</summary>
    private static float Paid => Gold + Object.FindObjectsOfType<LordAmbermaze.Consumables.CoinReward>().Where(c => c.name.EndsWith("(Clone)")).Sum(c => c._reward.value);

    [Fact]
    public void AShellOrBagGamePaysTheRightPickBombsTheWrongOneAndTheMerchantLeavesWithHisGameSaved()
    {
        Naperstki shells = null, prize = null;
        LordAmbermaze.Battle.GuessWhichOne bags = null;
        Arena(7, 7, new Vector2Int(2, 2), room =>
        {
            new GameObject("LevelManager").AddComponent<LordAmbermaze.Level.LevelManager>().transform.SetParent(room, false);
            new GameObject("Drops").AddComponent<LordAmbermaze.DropRewards.DropsPositioner>().transform.SetParent(room, false);
            // Four drop kinds, each with a pickup built from a fresh prefab named after the type.
            var coins = Part<LordAmbermaze.DropRewards.DropsManager>(room, "Coins");
            Set(coins, "_drops", new[] { DropType.bronze, DropType.silver, DropType.gold, DropType.custom_bag }
                .Select(type => new LordAmbermaze.DropRewards.DropElement { _dropType = type, _prefab = GameScenes.Pickup(Host.CreatePrefab(type.ToString()), type) }).ToArray());
            On(coins);
            var monolog = Monolog(room);
            shells = ShellGame(room, "Shells", Remark(room, monolog), new Vector2Int(1, 5), Vector2Int.right, new Vector2Int(5, 5));
            prize = ShellGame(room, "Prize", Remark(room, monolog), new Vector2Int(4, 3), Vector2Int.up, new Vector2Int(5, 3));

            bags = Part<LordAmbermaze.Battle.GuessWhichOne>(room, "Bags");
            // The bag merchant at (5,1); the bags go to (1,2) and (3,2), either side of the hero
            // at (2,2).
            bags.merchant = Leaver(bags.transform, "Merchant", new Vector2Int(5, 1));
            bags.bags = new[] { 1, 3 }.Select(x =>
            {
                var bag = Place("Bag" + x, bags.transform, new Vector2Int(x, 2), Tags.Untagged);
                bag.AddComponent<LordAmbermaze.Consumables.ConsumableAppear>();
                var coin = Child("Coin", bag.transform);
                // Each bag's coin is a trigger with CoinRewardGuess; the test reads its reward
                // value.
                coin.AddComponent<BoxCollider2D>().isTrigger = true;
                coin.AddComponent<LordAmbermaze.Consumables.CoinRewardGuess>();
                return bag.transform;
            }).ToArray();
            bags.anims = bags.bags.Select(b => b.gameObject.AddComponent<Animator>()).ToArray();
            bags.action = Remark(bags.transform, monolog);
            On(bags);
        });
        // Counts CutsceneStepFinished; each show and each shuffle reports its end there.
        var steps = Listen(EventList.CutsceneStepFinished);

        // Two shell games: each merchant shows the coins under one chest and bombs under the others, then shuffles (each
        // step's end told to the cutscene).
        prize.ShowSelectedChest();
        // Both games show at once; 0.8 s later the coins are visible under one Shells chest and
        // bombs under the other two.
        shells.ShowSelectedChest();
        Host.Run(0.8f);
        int won = Array.FindIndex(shells.coins, c => c.color.a > 0);
        Assert.True(won >= 0 && shells.bombs.Where((b, i) => i != won).All(b => b.color.a > 0));
        var chests = prize.chests.ToArray();
        // The Prize chest showing the coins is the one to follow.
        var watched = chests[Array.FindIndex(prize.coins, c => c.color.a > 0)];
        Host.Run(2.5f);
        var (start, was) = (watched.position, chests.Select(c => c.position).ToArray());
        var seen = start;
        // Two step ends so far, one per game's show.
        Assert.Equal(2, steps[0]);

        // The hero keeps an eye on the prize's chest through the swaps: each frame, the chest that stood where the coins
        // were and moved but a little. The coins end up away from where they were shown.
        prize.StartShuffle();
        shells.StartShuffle();
        // 480 frames. The update clause stores the positions in was before advancing a frame, so
        // the body compares each chest's position before and after one frame.
        for (int frame = 0; frame < 8 * 60; frame++, was = chests.Select(c => c.position).ToArray(), Host.Frames(1))
        {
            // k is the chest that stood exactly where the followed chest was; if it moved less
            // than half a unit this frame, seen follows it, and a chest that jumped farther is not
            // followed.
            int k = Array.IndexOf(was, seen);
            if (k >= 0 && (chests[k].position - seen).magnitude < 0.5f)
                seen = chests[k].position;
        }
        // Four step ends: two shows and two shuffles.
        Assert.Equal(4, steps[0]);
        // The followed chest ended away from where the coins were shown.
        Assert.NotEqual(start, seen);
        // The Shells chests end on three distinct positions.
        Assert.True(shells.chests.Select(c => c.position).Distinct().Count() == 3);

        // A chest without the coins throws a bomb at the hero; the one standing where the coins went pays a simple chest's.
        PlayerState.CurrentHp = 3;
        // A Shells chest other than the winning one, for example chest 0 when won is 2.
        shells.chests[(won + 1) % 3].GetComponentInChildren<LordAmbermaze.DropRewards.ChestDropReward>().CreateReward();
        // The Prize chest standing where the followed one ended.
        chests.Single(c => c.position == seen).GetComponentInChildren<LordAmbermaze.DropRewards.ChestDropReward>().CreateReward();
        Host.Run(1f);
        // The bomb takes 3 hit points to 1; a Paid of 3 is the simple chest's payout from the
        // Prize chest.
        Assert.Equal((1f, 3f), (PlayerState.CurrentHp, Paid));
        Host.Run(3f);
        // Both games mark their ids used after their one pick.
        Assert.True(shells.used_id() && prize.used_id());
        // The Shells merchant and chests have left.
        Assert.False(shells.merchant.activeSelf || shells.chests.Any(c => c.gameObject.activeSelf));

        // The bag game: of two bags the one paying a single coin holds the prize, and a challenge chest's coins with it.
        var rewards = bags.bags.Select(b => b.GetComponentInChildren<LordAmbermaze.Consumables.CoinRewardGuess>(true)).ToArray();
        // One bag pays 1 coin and the other 3, in either order.
        Assert.Equal(new[] { 1f, 3f }, rewards.Select(r => r._reward.value).OrderBy(v => v));
        // Index of the 1-coin bag: if the first bag pays more than 1, the second holds it. For
        // rewards 3 and 1, taken is 1 and the hero goes Right to (3,2).
        var taken = rewards[0]._reward.value > 1f ? 1 : 0;
        Press(taken == 0 ? Left : Right);
        // The taken coin is used up.
        Assert.False(rewards[taken].gameObject.activeSelf);
        Assert.True(rewards.All(r => r.used_id()));
        // 3 from the prize chest, 1 from the bag and 19 from the challenge chest's coins: 23 in
        // all.
        Assert.Equal(3f + 1f + 19f, Paid);
        Assert.True(bags.anims.All(a => a.IsTriggerSet("hide")) && bags.used_id());
        Host.Run(4f);
        // Four seconds later the merchant and both bags are gone.
        Assert.False(bags.merchant.activeSelf || bags.bags.Any(b => b.gameObject.activeSelf));
    }

    /// <summary>A fishing spot: the point in the water and the tile before it where the hero stands to fish.</summary>
    private static FishingPoint FishingSpot(Transform room, Vector2Int cell, FishingDifficulty difficulty)
    {
        // Kept inactive until the rewards, punishment and tile are set.
        var point = Place("Fishing" + difficulty, room, cell, Tags.Untagged);
        point.SetActive(false);
        var fishing = point.AddComponent<FishingPoint>();
        (fishing.difficulty, fishing.fishingDirection) = (difficulty, EMoveDirection.Up);
        fishing.dropper = Look(point.transform, "Dropper", false);
        // A single 3-gold reward of weight 1, so a catch always pays 3 gold.
        fishing.fishRewardDatas = new[] { new FishingData { difficulty = difficulty, fishingRewards = new[] { new FishReward { reward = new Reward(StorageType.Coins, ResType.Gold, 3), Weight = 1 } } } };
        // One default FishPanishment; the test expects a red-zone press to cost one hit point.
        fishing.panishments = new[] { new FishPanishment() };
        var tile = Child("Tile", point.transform);
        // One unit below the point: for the spot at (2,4) the tile is on (2,3), where the hero
        // stands facing Up, the fishing direction.
        tile.transform.localPosition = Vector3.down;
        tile.AddComponent<BoxCollider2D>().isTrigger = true;
        // FishingTile drives the Animator on its own object.
        tile.AddComponent<FishingTile>().anim = tile.AddComponent<Animator>();
        tile.AddComponent<TileButton>();
        point.SetActive(true);
        return fishing;
    }

    [Fact]
    public void FishingOnASafeRoomsTileCatchesOnAGreenHitMissesWhenLateAndARedHitThrowsABomb()
    {
        Animator hero = null;
        Arena(7, 7, new Vector2Int(2, 2), room =>
        {
            // Easy: one round whose green zone fills the bar; medium: a red zone fills it, and two seconds to press.
            Set(Part<Fishing>(room), "difficultyZones", new[]
            {
                new DifficultyZone { Difficulty = FishingDifficulty.Easy, zoneDatas = new[] { new ZoneData { speed = 50, minGreenZoneRange = 100, maxGreenZoneRange = 100 } } },
                new DifficultyZone { Difficulty = FishingDifficulty.Medium, zoneDatas = new[] { new ZoneData { speed = 50, reactionTime = 2, minGreenZones = 0, maxGreenZones = 0,
                    minRedZones = 1, maxRedZones = 1, minRedZoneRange = 100, maxRedZoneRange = 100 } } },
            });
            // Activated only after its zones are set.
            On(room.GetComponentInChildren<Fishing>(true));
            FishingSpot(room, new Vector2Int(2, 4), FishingDifficulty.Easy);
            // Easy spot at (2,4) with its tile on (2,3); medium spot at (3,4) with its tile on
            // (3,3).
            FishingSpot(room, new Vector2Int(3, 4), FishingDifficulty.Medium);
            // The hero gets an Animator and an AnimationManager so fishing triggers can be read
            // from it.
            hero = room.Find("Hero").gameObject.AddComponent<Animator>();
            room.Find("Hero").gameObject.AddComponent<LordAmbermaze.Animations.AnimationManager>();
        });
        var easy = GameObject.Find("Room/FishingEasy").GetComponent<FishingPoint>();

        // On the tile the game starts and holds the hero; Use in the green zone catches: the fish flies to the hero.
        Press(Up);
        // Up from (2,2) onto the easy tile starts fishing: the fishing trigger is set and hero
        // moves are blocked.
        Assert.True(hero.IsTriggerSet("fishing") && CommonBlocker.IsBlocked(CommonBlocks.HeroMove));
        float gold = Gold;
        // A green zone fills the bar, so this Use catches; two seconds let the catch finish.
        Press("Use", 2f);
        Assert.False(CommonBlocker.IsBlocked(CommonBlocks.HeroMove));
        Assert.True(hero.IsTriggerSet("fish_catch"));
        // 3 gold from the spot's only reward, and both the fishing coin counter and the spot's id
        // counter at 1.
        Assert.Equal((gold + 3f, 1f, 1f), (Gold, Counter("P::fishing_coin"), Counter(easy.ID)));

        // Too late on the other tile: a miss; pressing in the red zone there throws a bomb at the hero.
        Press(Right);
        // The hero is now on the medium tile at (3,3); the earlier catch trigger is cleared so a
        // new one can be told apart.
        hero.ResetTrigger("fish_catch");
        // Three seconds without a press exceed the medium round's two-second reaction time.
        Host.Run(3f);
        Assert.True(hero.IsTriggerSet("stop_fishing") && !hero.IsTriggerSet("fish_catch"));
        Press(Down);
        // Stepping off and back on starts a new round.
        Press(Up);
        PlayerState.CurrentHp = 3;
        Press("Use", 2f);
        // The red zone covers the whole bar, so the press lands in it: 3 hit points drop to 2.
        Assert.Equal(2f, PlayerState.CurrentHp);
        // Gold is unchanged and the medium spot's id counter stays 0.
        Assert.Equal((gold + 3f, 0f), (Gold, Counter(GameObject.Find("Room/FishingMedium").GetComponent<FishingPoint>().ID)));
    }

    /// <summary>An entry of one of ManyTutorsManager's own serialized lists.</summary>
    private static Array Entries(string type, params (string field, object value)[][] entries)
    {
        // The entry types are non-public nested classes of ManyTutorsManager, found by name.
        var entryType = typeof(LordAmbermaze.UI.Tutor.ManyTutorsManager).GetNestedType(type, System.Reflection.BindingFlags.NonPublic);
        // An array of that exact element type, so it can be assigned to the serialized list field.
        var array = Array.CreateInstance(entryType, entries.Length);
        for (int i = 0; i < entries.Length; i++)
        {
            // Activator.CreateInstance needs a parameterless constructor on the entry type.
            var entry = Activator.CreateInstance(entryType);
            foreach (var (field, value) in entries[i])
                Set(entry, field, value);
            array.SetValue(entry, i);
        }
        return array;
    }

    [Fact]
    public void TutorPopUpsShowOnTheirStarterOrAfterABoughtSkillAndTheStartQueueRunsCutscenesFirst()
    {
        GameObject sokobanTutor = null, timeTutor = null;
        // A one-element array lets the sign's lambda count its calls.
        var said = new int[1];
        Arena(7, 7, new Vector2Int(2, 2), room =>
        {
            var tutors = Part<LordAmbermaze.UI.Tutor.ManyTutorsManager>(room, "Tutors");
            sokobanTutor = Child("SokobanTutor", tutors.transform);
            timeTutor = Child("TimeTutor", tutors.transform);
            sokobanTutor.SetActive(false);
            timeTutor.SetActive(false);
            var (sokoban, time) = (LordAmbermaze.UI.Tutor.ManyTutorsManager.ManyTutorType.Sokoban, LordAmbermaze.UI.Tutor.ManyTutorsManager.ManyTutorType.Time);
            // Two entries: the Sokoban type shows sokobanTutor, the Time type shows timeTutor.
            Set(tutors, "tutors", Entries("ManyTutor", new[] { ("obj", (object)sokobanTutor), ("type", sokoban) }, new[] { ("obj", (object)timeTutor), ("type", time) }));
            // One delayed entry: buying the Shield skill queues the Time pop-up.
            Set(tutors, "delayedTutors", Entries("DelayedTutor", new[] { ("skillType", (object)ESkill.Shield), ("type", time) }));
            On(tutors);
            // The starter stays inactive; its type picks the Sokoban pop-up.
            Part<LordAmbermaze.UI.Tutor.ManyTutorsStarter>(room, "SokobanStarter").type = sokoban;
            // The sign sits at (3,2), one cell right of the hero.
            var sign = Place("Sign", room, new Vector2Int(3, 2), Tags.Untagged);
            sign.AddComponent<BoxCollider2D>().isTrigger = true;
            Set(sign.AddComponent<LordAmbermaze.UI.Tutor.TutorActivatorOnTrigger>(), "_event", Calls(() => said[0]++));
            Child("StartCutscenes", room).AddComponent<LordAmbermaze.UI.Tutor.StartCutscenesManager>();
        });

        // A starter shows its pop-up a frame after it wakes.
        On(GameObject.Find("Room").transform.Find("SokobanStarter"));
        // Three frames cover the frame the starter waits after waking.
        Host.Frames(3);
        Assert.True(sokobanTutor.activeSelf && !timeTutor.activeSelf);

        // A bought skill's pop-up waits for the delayed tutors' call.
        EventManager.TriggerEvent("Skill:bought:" + (int)ESkill.Shield);
        // The skill's number is appended to the event name; the pop-up stays hidden until the
        // delayed call.
        Assert.False(timeTutor.activeSelf);
        EventManager.TriggerEvent("StartDelayedTutor");
        // StartDelayedTutor shows it.
        Assert.True(timeTutor.activeSelf);

        // A sign speaks the first time the hero steps on it only.
        Press(Right);
        Press(Left);
        Press(Right);
        // Right onto the sign, Left off, Right again: said counts only the first.
        Assert.Equal(1, said[0]);

        // The start-of-room queue: held while it fills, cutscenes first, an id queued once at a time.
        var queue = Object.FindObjectOfType<LordAmbermaze.UI.Tutor.StartCutscenesManager>();
        var order = new List<string>();
        // Registered in the order tutor, romance, cutscene.
        queue.RegisterEvent(() => order.Add("tutor"), LordAmbermaze.UI.Tutor.StartCutscenesManager.EventPriority.Tutor);
        queue.RegisterEvent(() => order.Add("romance"), LordAmbermaze.UI.Tutor.StartCutscenesManager.EventPriority.Romancing, "romance");
        // A second registration under the id romance, while the first is queued, returns false.
        Assert.False(queue.RegisterEvent(() => order.Add("again"), LordAmbermaze.UI.Tutor.StartCutscenesManager.EventPriority.Romancing, "romance"));
        queue.RegisterEvent(() => order.Add("cutscene"), LordAmbermaze.UI.Tutor.StartCutscenesManager.EventPriority.Cutscene);
        // Registering holds StartCutscene.
        Assert.True(CommonBlocker.IsBlocked(CommonBlocks.StartCutscene));
        Host.Run(1f);
        // After a second the queue has run by priority, cutscene then romance then tutor rather
        // than in registration order, and the block is lifted.
        Assert.Equal(new[] { "cutscene", "romance", "tutor" }, order);
        Assert.False(CommonBlocker.IsBlocked(CommonBlocks.StartCutscene));
    }

    /// <summary>Plays an open dialog through: the window shows, then Use until it closes.</summary>
    private static void Talk(DialogManager manager)
    {
        ShowClipEnds(manager);
        // At most six Uses of two seconds each, stopping as soon as the show flag clears.
        for (int i = 0; i < 6 && manager.Anim.GetBool("show"); i++)
            Press("Use", 2f);
        Assert.False(manager.Anim.GetBool("show"));
    }

    [Fact]
    public void ACharactersDialogsPlayOneAVisitInTurnUpToTheLastAndTheMinersThirdBringsTheChertAfterIt()
    {
        DialogManager manager = null;
        // Each visit builds a fresh arena with a new window and a talker object named from the
        // given method, inactive while its dialog component is added.
        void Visit(Action<GameObject> talker) => Arena(7, 7, new Vector2Int(2, 2), room =>
        {
            manager = DialogWindow(room);
            var go = Child(talker.Method.Name, room);
            go.SetActive(false);
            talker(go);
            go.SetActive(true);
        });
        // Three variants with ids 1 to 3, all using the NPC dialog.
        var variants = new[] { 1, 2, 3 }.Select(id => new DialogVariant { ID = id, Dialog = NpcDialog }).ToArray();
        void Sequence(GameObject go)
        {
            // Counter key seq, maxPrevDialogs 1 and maxDialog 2.
            var sequence = go.AddComponent<CharSequenceDialog>();
            (sequence.key, sequence.maxPrevDialogs, sequence.maxDialog) = ("seq", 1, 2);
            Set(sequence, "dialogVariants", variants);
        }
        // Each of two visits plays one dialog: seq reaches 1, then 2.
        foreach (var visit in new[] { 1f, 2f })
        {
            Visit(Sequence);
            Talk(manager);
            Assert.Equal(visit, Counter("seq"));
        }
        Visit(Sequence);
        // On the third visit the window stays closed, with maxDialog 2 reached.
        Assert.False(manager.Anim.GetBool("show"));

        void Miner(GameObject go)
        {
            // maxPrevDialogs 9 and the NPC dialog as the chert dialog.
            var miner = go.AddComponent<MinerDialog>();
            (miner.maxPrevDialogs, miner.ChertDialog) = (9, NpcDialog);
            Set(miner, "dialogVariants", variants);
        }
        foreach (var visit in new[] { 1f, 2f, 3f })
        {
            Visit(Miner);
            Talk(manager);
            Assert.Equal(visit, Counter("miner_dialog"));
            Host.Run(2.5f);
            // Each visit plays one variant and bumps miner_dialog; 2.5 s later the window is open
            // again only after the third.
            Assert.Equal(visit == 3f, manager.Anim.GetBool("show"));
        }
        Talk(manager);
        // Talking through that follow-up dialog sets miner_chert to 1.
        Assert.Equal(1f, Counter("miner_chert"));
    }
}
