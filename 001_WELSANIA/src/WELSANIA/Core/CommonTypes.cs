/*
 * Shared enums for input devices, storage categories, comparison operators and blocking flags,
 * plus the IBlocker contract. Many enums carry aliases that resolve to the same number, so
 * switches and equality treat an alias and its target as one value. StorageType folds dozens of
 * names into Counters, Resources or Armors, and comparators folds its aliases into six operators.
 * SimpleCondition and Counters.Test dispatch on comparators, and BaseStorage dispatches on
 * StorageType.
 */
using System.Collections.Generic;
using WELSANIA.Core.Depot;
using UnityEngine;

namespace WELSANIA.Core
{
    /// <summary>
    /// Values are explicit: none is 0, which is also the value of an unassigned field, and keyboard
    /// sits at 2 between xbox and ps4.
    /// </summary>
    public enum InputDevice
    {
        xbox = 1,
        keyboard = 2,
        ps4 = 3,
        none = 0
    };

    /// <summary>
    /// Numbering starts at 1, so default(InputDeviceType) is 0, a value with no name.
    /// </summary>
    public enum InputDeviceType
    {
        keyboard = 1,
        gamepad = 2
    }

    public enum ControlDeviceType
    {
        xbox,
        ps4,
        pc
    }

    /// <summary>
    /// BaseStorage acts only on Counters and Resources, plus Inventory when subtracting or checking
    /// amounts. Assign ignores any other value, such as Armors, Item or None, and get reads it back
    /// as 0.
    /// </summary>
    public enum StorageType
    {
        Counters = 0,
        Stats = 1,
        Resources = 2,
        Inventory = 3,
        Event = 4,
        Armors = 5,
        SkillUpgrade = 6,
        Skill = 7,
        PermanentEffect = 8,
        PlayerState = 9,
        PlayerSkill = 10,
        None = 11,
        Souls = 12,
        Item = 13,
        /// <summary>
        /// Every alias below resolves to Counters, Equipment included, except two groups. Session,
        /// session, Profile, Persistent, Backpack, Lighter, Coins and Stone resolve to Resources,
        /// and Armor resolves to Armors.
        /// </summary>
        Statistics = Counters,
        Counter = Counters,
        GameSave = Counters,
        Memory = Counters,
        Game = Counters,
        Level = Counters,
        Settings = Counters,
        Shared = Counters,
        LocalOnly = Counters,
        PlayerSave = Counters,
        Player = Counters,
        PermanentCounter = Counters,
        Global = Counters,
        Magic = Counters,
        Local = Counters,
        Account = Counters,
        Currency = Counters,
        Server = Counters,
        Locks = Counters,
        Flag = Counters,
        Save = Counters,
        Prefs = Counters,
        Temp = Counters,
        Fighting = Counters,
        Permanent = Counters,
        Common = Counters,
        profile = Counters,
        OnlyThisRun = Counters,
        Session = Resources,
        session = Resources,
        Profile = Resources,
        Persistent = Resources,
        Backpack = Resources,
        Lighter = Resources,
        Coins = Resources,
        Stone = Resources,
        Equipment = Counters,
        Armor = Armors,
    }

    /// <summary>
    /// There are six operators, numbered 0 to 5. The aliases add no behaviour, and because an alias
    /// equals its target, ToString on a value may print either name.
    /// </summary>
    public enum comparators
    {
        eq = 0, //= equal
        gt = 1, //> more than
        lt = 2, //< less than
        lte = 3, //<= less than or equal...
        gte = 4, //>=more than or equal...
        /// <summary>
        /// SimpleCondition.Check has no case for NotEqual and returns false for it, while
        /// Counters.Test handles it.
        /// </summary>
        NotEqual = 5,
        Equal = eq,
        equal = eq,
        EQUAL = eq,
        EQUALS = eq,
        GreaterOrEqual = gte,
        GraterOrEqual = gte,
        GreateOrEqual = gte,
        greaterOrEqual = gte,
        GreaterThanOrEquals = gte,
        EQUALS_OR_GREATER = gte,
        GREATER_THAN_EQUAL = gte,
        EqualOrMore = gte,
        Smaller = lt,
        less = lt,
        lower = lte,
        LOWER = lt,
        LESS_THAN = lt,
        lessOrEquals = lte,
        Greater = gt,
        greater = gt,
        GreaterThan = gt,
        not_equal = NotEqual,
    }

    /// <summary>
    /// Move equals CELL_MOVE_DONE and DIALOG equals Dialog, so anything keyed by Blocks sees each
    /// pair as one flag.
    /// </summary>
    public enum Blocks
    {
        Movement,
        IntermediateMovement,
        Attack,
        SkillSelection,
        Interaction,
        Cutscene,
        TurnInAction,
        Push,
        CELL_MOVE_DONE,
        Dialog,
        HighLevel,
        AnimationBlock,
        Other,
        Light,
        Fight,
        Battle,
        PlayerSkill,
        ChestOpening,
        damage,
        Skill,
        MOVES,
        Intercept,
        Input,
        Generation,
        All,
        MapClosed,
        LetterOpened,
        Info,
        BoxOpened,
        Attacks,
        Move = CELL_MOVE_DONE,
        DIALOG = Dialog,
    };

    /// <summary>
    /// This is a separate type from Blocks, so a value such as SkillSelection here never equals
    /// Blocks.SkillSelection. CutScene, cutscene and BussyByCutscene equal Cutscene, and
    /// BlockedByPause equals BasePaused.
    /// </summary>
    public enum CommonBlocks
    {
        Menu,
        Battle,
        Confirmer,
        Loading,
        Map,
        Tutor,
        ArmorWindow,
        StatuesWindow,
        ColmplexWindow,
        MainMenu,
        Comics,
        ShowOtherScene,
        SkillSelection,
        MoveToOtherScene,
        Dialog,
        LeaderBoard,
        MapMovement,
        SkillSetup,
        Cutscene,
        SaveSlots,
        Fade,
        QuestComs,
        NotSaved,
        PasswordInput,
        DeathFade,
        CustomCommon,
        BackMenu,
        CommonBlocker,
        AddButtonAction,
        All,
        Ambush,
        BasePaused,
        BigChest,
        Boss,
        BussyByManyTutors,
        CamBlend,
        CatalogOpened,
        ChangeActiveFloor,
        Cinematik,
        DeathScreenShow,
        EnoughCheck3,
        EnoughCheck4,
        EnoughChecks1,
        HUD,
        HeroMove,
        InGameInput,
        InputInGame,
        InputUI,
        Interface,
        LEVEL_LOADING,
        LevelPlay,
        Main,
        MoveCubes,
        NpcDialogWindow,
        OpeningChest,
        PAUSED,
        Pagoda,
        Pause,
        PauseInputProcess,
        Player,
        PlayerDeath,
        Popup,
        Puzzle,
        REGION_CHANGED,
        ReceiveLight,
        RewardAnim,
        Romancing,
        SCREEN,
        SceneMusicDisablingBlock,
        SceneTransition,
        ScreenFade,
        ScriptedMove,
        Settings,
        Shop,
        StartCutscene,
        Stop,
        SwitchableWall,
        Transition,
        UI,
        CutScene = Cutscene,
        cutscene = Cutscene,
        BussyByCutscene = Cutscene,
        BlockedByPause = BasePaused,
    }


    /// <summary>
    /// Works on Blocks flags: Block and Unblock change state, IsBlocked queries it, and the
    /// StartListening methods take callbacks keyed by one block or by a set of blocks.
    /// </summary>
    public interface IBlocker
    {
        void Unblock(Blocks block);
        void StartListeningUnblock(IEnumerable<Blocks> blocks, System.Action callback);
        void StartListeningUnblockPermanent(Blocks block, System.Action func);
        void StartListeningUnblock(Blocks block, System.Action func);
        void Block(Blocks block);
        bool IsBlocked(Blocks block);
        void BlockedOrFireListeners(Blocks block);
    }
}
