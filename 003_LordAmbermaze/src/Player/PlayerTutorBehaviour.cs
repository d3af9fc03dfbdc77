/*
 * Player input behaviour for the tutorial, driven by scripted actions rather than stored input. It
 * registers itself with the TutorConnector while enabled and blocks on a wider set of pause,
 * dialog and UI states. It turns each tutorial action into a skill activation by numeric skill id.
 */
using WELSANIA.Core;
using LordAmbermaze.Core;
using LordAmbermaze.UI.Tutor;

namespace LordAmbermaze.Player
{
    public class PlayerTutorBehaviour : PlayerBehaviour
    {
        /// <summary>
        /// Hides the base OnEnable with its own registration, which is paired with the removal in
        /// OnDisable.
        /// </summary>
        private new void OnEnable()
        {
            // This is the same singleton instance used in OnDisable, so each enable is matched by
            // one removal.
            Singleton<TutorConnector>.Instance.AddBehaviour(this);
        }

        private new void OnDisable()
        {
            Singleton<TutorConnector>.Instance.RemoveBehaviour(this);
        }

        /// <summary>
        /// Left empty, so this behaviour records no player input of its own.
        /// </summary>
        protected override void SaveInputs()
        {
        }

        protected override bool IsBlocked()
        {
            // Any single active blocker, shared or local, is enough to block.
            return CommonBlocker.IsBlocked(CommonBlocks.Pause)
                || _blocker.IsBlocked(Blocks.Dialog)
                || _blocker.IsBlocked(Blocks.Info)
                || _blocker.IsBlocked(Blocks.MapClosed)
                || CommonBlocker.IsBlocked(CommonBlocks.ChangeActiveFloor)
                || CommonBlocker.IsBlocked(CommonBlocks.CatalogOpened)
                || _blocker.IsBlocked(Blocks.BoxOpened)
                || _blocker.IsBlocked(Blocks.LetterOpened);
        }

        public void SetAction(ETutorAction tutorAction)
        {
            // Prepare actions pass the inherited Wait as the skill's callback. Activate actions
            // pass null and raise TutorTurnFinished straight after, which ends the tutorial turn
            // at once. Actions not listed here do nothing.
            switch (tutorAction)
            {
                case ETutorAction.PrepareSkillBomb:
                    SkillActionsManager.ActivateSkill(2, Wait);
                    break;
                case ETutorAction.PrepareSkillKick:
                    SkillActionsManager.ActivateSkill(1, Wait);
                    break;
                case ETutorAction.PrepareSkillBowStrike:
                    SkillActionsManager.ActivateSkill(11, Wait);
                    break;
                case ETutorAction.PrepareWideAttack:
                    SkillActionsManager.ActivateSkill(16, Wait);
                    break;
                case ETutorAction.PrepareSkillLighting:
                    SkillActionsManager.ActivateSkill(14, Wait);
                    break;
                case ETutorAction.PrepareSkillArrowThrough:
                    SkillActionsManager.ActivateSkill(13, Wait);
                    break;
                case ETutorAction.ActivateSkillShield:
                    SkillActionsManager.ActivateSkill(9, null);
                    EventManager.TriggerEvent(EventList.TutorTurnFinished);
                    break;
                case ETutorAction.ActivateSkillAttackAround:
                    SkillActionsManager.ActivateSkill(10, null);
                    EventManager.TriggerEvent(EventList.TutorTurnFinished);
                    break;
                case ETutorAction.ActivateSkillTimeWait:
                    SkillActionsManager.ActivateSkill(15, null);
                    EventManager.TriggerEvent(EventList.TutorTurnFinished);
                    break;
            }
        }
    }
}
