/*
 * Gives each game event a fixed string, and every property returns exactly its own name, so a
 * trigger and its listeners match as long as both read the same property. The properties are
 * read-only getters, not constants, so they cannot serve as case labels, attribute arguments or
 * default parameter values; each read returns the same literal.
 */
namespace LordAmbermaze.Core
{
	/// <summary>
	/// Event names for EventManager in the game part. A listener only hears a trigger that uses the
	/// identical string.
	/// </summary>
	public static class EventList
	{
		/// <summary>
		/// Names run in alphabetical order, so placing a new one by that order shows at a glance
		/// whether its string is already taken; two properties with one string would make their
		/// events indistinguishable.
		/// </summary>
		public static string ActiveItemChange => "ActiveItemChange";
		public static string AddTempHp => "AddTempHp";
		public static string ArmorChange => "ArmorChange";
		public static string ArrowsRestored => "ArrowsRestored";
		public static string BeforeMovementStart => "BeforeMovementStart";
		public static string BlackAndWhite => "BlackAndWhite";
		public static string BonusHeart => "BonusHeart";
		public static string ChangeMaxDurability => "ChangeMaxDurability";
		public static string ConfuseChange => "ConfuseChange";
		public static string CutsceneStepFinished => "CutsceneStepFinished";
		public static string DamageSkillActivation => "DamageSkillActivation";
		public static string Death => "Death";
		/// <summary>
		/// DialogClose and DialogOpen are separate strings, as are MapClose and MapOpen, so each
		/// half of a pair needs its own listener.
		/// </summary>
		public static string DialogClose => "DialogClose";
		public static string DialogOpen => "DialogOpen";
		public static string DisableArmorNotification => "DisableArmorNotification";
		public static string EstusRestored => "EstusRestored";
		public static string FirstBlood => "FirstBlood";
		public static string ForceUnloadPrevScene => "ForceUnloadPrevScene";
		public static string FreeSpell => "FreeSpell";
		public static string FullHp => "FullHp";
		public static string FullMana => "FullMana";
		public static string GatesChanged => "GatesChanged";
		public static string HidePopupResources => "HidePopupResources";
		public static string KillAll => "KillAll";
		public static string LevelStartTransitionFinished => "LevelStartTransitionFinished";
		public static string Lightning => "Lightning";
		public static string ManaDisablerChange => "ManaDisablerChange";
		public static string MapClose => "MapClose";
		public static string MapOpen => "MapOpen";
		public static string Miss => "Miss";
		public static string MoveStarted => "MoveStarted";
		public static string NewRoomOpened => "NewRoomOpened";
		public static string OnGoToMenu => "OnGoToMenu";
		public static string OnRestoreAfterFall => "OnRestoreAfterFall";
		/// <summary>
		/// OnScreenHided and OnScreenShowed are strings of their own, unrelated to ScreenHide and
		/// ScreenShow further down; a listener on one of these never hears a trigger of the other.
		/// </summary>
		public static string OnScreenHided => "OnScreenHided";
		public static string OnScreenShowed => "OnScreenShowed";
		public static string OpenSkills => "OpenSkills";
		public static string OpenSkillsShop => "OpenSkillsShop";
		public static string OpenStatuesShop => "OpenStatuesShop";
		public static string OpenUpgradeEstus => "OpenUpgradeEstus";
		public static string PhenixEffect => "PhenixEffect";
		public static string PlayerAttack => "PlayerAttack";
		public static string PlayerDamaged => "PlayerDamaged";
		public static string PlayerMovedInTransition => "PlayerMovedInTransition";
		public static string PlayerPushFinish => "PlayerPushFinish";
		public static string PlayerWait => "PlayerWait";
		public static string Poison => "Poison";
		/// <summary>
		/// PuzzleSolveRight and PuzzleSolveWrong are two events, not one event that carries its
		/// outcome.
		/// </summary>
		public static string PuzzleSolveRight => "PuzzleSolveRight";
		public static string PuzzleSolveWrong => "PuzzleSolveWrong";
		public static string RefreshCaveMap => "RefreshCaveMap";
		public static string RepairArmor => "RepairArmor";
		public static string ReturnSceneBack => "ReturnSceneBack";
		public static string RoomChanged => "RoomChanged";
		public static string RoomCleared => "RoomCleared";
		public static string RoomDanger => "RoomDanger";
		public static string SceneLoaded => "SceneLoaded";
		public static string ScreenHide => "ScreenHide";
		public static string ScreenShow => "ScreenShow";
		public static string SetNewCharacter => "SetNewCharacter";
		public static string ShieldActivation => "ShieldActivation";
		public static string ShowPopupResources => "ShowPopupResources";
		public static string SkillActivation => "SkillActivation";
		public static string SkillUpgrade => "SkillUpgrade";
		public static string SpendArrow => "SpendArrow";
		public static string Spy => "Spy";
		public static string StartRoomTransition => "StartRoomTransition";
		public static string StatuesChange => "StatuesChange";
		public static string TargetCompleted => "TargetCompleted";
		/// <summary>
		/// The four teleport names are four distinct events, and their alphabetical order here says
		/// nothing about the order in which they are triggered.
		/// </summary>
		public static string TeleportEnter => "TeleportEnter";
		public static string TeleportExit => "TeleportExit";
		public static string TeleportFinish => "TeleportFinish";
		public static string TeleportStart => "TeleportStart";
		public static string Thorn => "Thorn";
		public static string TimeStopEnd => "TimeStopEnd";
		public static string TimeStopStart => "TimeStopStart";
		public static string ToggleCaves => "ToggleCaves";
		/// <summary>
		/// TurnFinished and TutorTurnFinished differ, so a listener on TurnFinished does not hear
		/// the tutor string.
		/// </summary>
		public static string TurnFinished => "TurnFinished";
		public static string TutorTurnFinished => "TutorTurnFinished";
		public static string UpdateMapMarks => "UpdateMapMarks";
		public static string UpdateShadow => "UpdateShadow";
		public static string Vulnerable => "Vulnerable";
		public static string WinChallenge => "WinChallenge";
		/// <summary>
		/// Changing one of these strings while keeping the property name cuts off any listener or
		/// trigger that uses a literal copy of the old text instead of the property.
		/// </summary>
		public static string WrongOperation => "WrongOperation";
	}
}
