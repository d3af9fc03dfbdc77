// Room 2's story and puzzle part: the dialog window (the plainest one DialogManager needs), an NPC whose dialog ships under
// Resources/jsons/dialogs, and a small cone puzzle (one cone, one slot, one refresh button and its chest).
using LordAmbermaze;
using LordAmbermaze.ActiveTiles;
using LordAmbermaze.Behaviour;
using LordAmbermaze.Challenges;
using LordAmbermaze.Core;
using LordAmbermaze.Cutscenes;
using LordAmbermaze.DamageHandler;
using LordAmbermaze.Dialogs;
using LordAmbermaze.Effects;
using LordAmbermaze.Interactions;
using LordAmbermaze.Market;
using LordAmbermaze.Monsters;
using LordAmbermaze.Monsters.MoveBehaviour;
using LordAmbermaze.Player;
using Febucci.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using WELSANIA.Core;

public static partial class GameScenes
{
    private static readonly Vector2Int NpcCell = new Vector2Int(3, 2);
    private static readonly Vector2Int ConeCell = new Vector2Int(4, 3);
    private static readonly Vector2Int SlotCell = new Vector2Int(5, 3);
    private static readonly Vector2Int RefreshCell = new Vector2Int(5, 1);
    private static readonly Vector2Int PuzzleChestCell = new Vector2Int(5, 5);

    /// <summary>The hero pokes the NPC (a step towards it) and the dialog opens; Use goes on. A hit pushes the cone onto its slot.</summary>
    private static void Story(Transform room)
    {
        var interactions = new GameObject("Interactions");
        interactions.transform.SetParent(room.Find("Hero"), false);
        interactions.AddComponent<InteractionsManager>();
        interactions.AddComponent<PokeInteractionAction>();

        // The effects the solved puzzle shows, with no effect configured.
        var effects = Inactive("Effects", room);
        Set(effects.AddComponent<EffectsManager>(), "_effects", new EffectPool[0]);
        effects.SetActive(true);

        DialogWindow(room);
        var npc = Cell("Npc", room, NpcCell);
        Body(npc);
        npc.AddComponent<BoxCollider2D>().isTrigger = true;
        Set(npc.AddComponent<DialogAction>(), "dialog", Resources.Load<TextAsset>("jsons/dialogs/NpcDialog"));
        Set(npc.AddComponent<DialogCharacter>(), "_items", new MarketItem[0]);

        var puzzle = new GameObject("ConePuzzle");
        puzzle.transform.SetParent(room, false);
        var cone = Host.CreatePrefab("Cone");
        Cone(cone);
        Set(puzzle.AddComponent<Sokoban>(), "prefab", cone);
        Cone(Cell("Cone", puzzle.transform, ConeCell));
        var slot = Cell("Slot", puzzle.transform, SlotCell);
        slot.AddComponent<BoxCollider2D>().isTrigger = true;
        slot.AddComponent<SokobanSlot>();
        slot.AddComponent<SokobanTileButton>();
        var refresh = Cell("RefreshButton", puzzle.transform, RefreshCell);
        refresh.AddComponent<BoxCollider2D>().isTrigger = true;
        refresh.AddComponent<SokobanRefreshButton>();
        refresh.AddComponent<TileButton>();
        var chest = Cell("Chest", puzzle.transform, PuzzleChestCell);
        Blank(chest);
        chest.AddComponent<Animator>();
        chest.AddComponent<ChallengeChest>();
    }

    /// <summary>A cone: a monster with three hit points that a hit pushes a cell away; its collider presses the slot.</summary>
    private static void Cone(GameObject cone)
    {
        cone.tag = Tags.Enemy;
        Body(cone);
        cone.AddComponent<AnimColorDamageHandler>();
        Set(cone.AddComponent<Health>(), "_maxHealth", 3);
        cone.AddComponent<MoveOnHit>();
        cone.AddComponent<MoveAttackBehaviour>();
        cone.AddComponent<CharacterEngine>();
        // A puzzle piece: the room is safe (its checkpoint saves) with the cone still standing.
        Set(cone.AddComponent<ConeBall>(), "_needBeKilled", false);
        Collider(cone, Tags.Enemy).AddComponent<ConeCollider>();
    }

    /// <summary>The dialog window: a portrait, the text with its typewriter, the continue mark and the hold-to-skip button.</summary>
    private static void DialogWindow(Transform room)
    {
        var portrait = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.one / 2f);
        portrait.name = "char1";
        Set(new GameObject("DialogImages").AddComponent<DialogImagesStorage>(), "sprites", new[] { portrait });

        var canvas = new GameObject("DialogCanvas", typeof(RectTransform));
        canvas.transform.SetParent(room, false);
        canvas.AddComponent<Canvas>();
        var window = UiNode("Dialog", canvas.transform).gameObject;
        window.AddComponent<Animator>();
        window.AddComponent<WindowClips>();
        var press = window.AddComponent<PressButton>();
        Set(press, "progressHighlights", new Image[0]);
        var content = UiNode("Content", window.transform).gameObject;
        var character = UiNode("Character", content.transform).gameObject;
        character.AddComponent<Image>().sprite = portrait;
        var text = UiNode("Text", content.transform).gameObject;
        var mesh = text.AddComponent<TextMeshProUGUI>();
        text.AddComponent<TextAnimator_TMP>();
        var typewriter = text.AddComponent<TypewriterByCharacter>();
        var next = UiNode("Continue", content.transform).gameObject;

        var manager = window.AddComponent<DialogManager>();
        manager.TextMesh = mesh;
        Set(manager, "pressButton", press);
        Set(manager, "Content", content);
        Set(manager, "CharSpriteObject", character);
        Set(manager, "ContinueObj", next);
        typewriter.onTextShowed.AddListener(manager.OnTextShowed);
    }

    /// <summary>A window's animation clips, as its animator would play them: the show clip ends with the message
    /// <c>opened</c>, the hide clip with <c>hidden</c>; "show" is a bool, or a trigger where the window sets one.</summary>
    internal class WindowClips : MonoBehaviour
    {
        public string opened = "OnDialogOpenEvent", hidden = "OnHide";
        private Animator _anim;
        private bool _shown;

        private void Awake() => _anim = GetComponent<Animator>();

        private void LateUpdate()
        {
            if (_anim.IsTriggerSet("show"))
            {
                _anim.ResetTrigger("show");
                SendMessage(opened);
            }
            if (_anim.GetBool("show") == _shown)
                return;
            _shown = !_shown;
            if (_shown || hidden != null)
                SendMessage(_shown ? opened : hidden);
        }
    }
}
