/*
 * Note pickup that, once claimed, plays a dialog and grants its reward from the dialog's callback.
 * Touching it as the player sets a pending claim. The claim runs at once unless a parent IBlocker
 * blocks Light; otherwise it runs on the next TurnFinished.
 */
using WELSANIA.Core;
using LordAmbermaze.Core;
using LordAmbermaze.Dialogs;
using UnityEngine;

namespace LordAmbermaze.Consumables
{
    public class NoteReward : ActiveObject
    {
        [SerializeField] 
        private Reward reward;

        [SerializeField] 
        private TextAsset dialog;
        
        private bool _needClaimReward;
        private IBlocker _blocker;
        
        void Awake()
        {
            EventManager.StartListening(EventList.TurnFinished, CheckReward);
        }

        private void Start()
        {
            _blocker = GetComponentInParent<IBlocker>();
            
            if (used_id()) {
                gameObject.SetActive(false);
            }
        }

        protected override void Activate(Collider2D collider)
        {
            if (!collider.CompareTag("Player")) {
                return;
            }

            _needClaimReward = true;
            if (_blocker == null || _blocker.IsBlocked(Blocks.Light) == false)
                CheckReward();
          
            gameObject.SetActive(false);
        }
        
        private void CheckReward()
        {
            if (!_needClaimReward)
                return;

            _needClaimReward = false;
            
            EventManager.StopListening(EventList.TurnFinished, CheckReward);
            
            // The id is saved as the dialog starts, while the reward is claimed only inside the
            // callback given to StartDialogByName.
            save_id();
            
            DialogManager.Instance.StartDialogByName(dialog, () =>
            {
                reward.Claim();
            }, false);
        }
    }
}
