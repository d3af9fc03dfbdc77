using System.Collections.Generic;
using WELSANIA.Core.Depot;
using UnityEngine;

namespace WELSANIA.Core
{
    public enum InputDevice
    {
        xbox = 1,
        keyboard = 2,
        ps4 = 3,
        none = 0
    };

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
        Statistics = Stats,
    }

    public enum comparators
    {
        eq = 0, //= equal
        gt = 1, //> more than
        lt = 2, //< less than
        lte = 3, //<= less than or equal...
        gte = 4 //>=more than or equal...
    }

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
    };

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
        CutScene = Cutscene,
    }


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
