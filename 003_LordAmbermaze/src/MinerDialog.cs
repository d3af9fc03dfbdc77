/*
 * Plays the next miner dialog from a counter in Level storage under miner_dialog and claims 1 on
 * that counter when it ends. It may then follow with a separate chert dialog, gated by several
 * stored conditions.
 */
using System.Linq;
using DG.Tweening;
using WELSANIA.Core;
using WELSANIA.Core.UUID;
using LordAmbermaze.Core;
using LordAmbermaze.Depot;
using UnityEngine;

namespace LordAmbermaze{
    public class MinerDialog : UUID {
        string key = "miner_dialog";
        string chertKey = "miner_chert";

        public int maxPrevDialogs;
        public int maxDialog;
        public int prevScrollsAmount;

        [SerializeField]
        DialogVariant[] dialogVariants;
        public TextAsset ChertDialog;

        int _lastDialogId = 0;


        void Start() {
            if (used_id()){
                return;
            }
            
            var rewNature = new Reward(StorageType.Level, key, 1f);
            var uniqGames = (int)Storage.Instance.get(key);

            var con = new Condition(StorageType.Level, key, maxPrevDialogs, comparators.less);
            if (!con.Test()){
                save_id();
            }

            // Remembers which variant was chosen, because the chert step checks it after the
            // dialog ends.
            _lastDialogId = uniqGames + 1;

            // No maxDialog bound applies here; any stored count that has a matching variant plays.
            var dialog = GetDialogueById(uniqGames + 1);
            if (dialog != null) {
                Dialogs.DialogManager.Instance.StartDialogByName(
                    dialog,
                    OnFinishDialog
                );
            }
        }

        void OnFinishDialog() {
            var rew = new Reward(StorageType.Level, key, 1f);
            rew.Claim();    

            TryStartChertDialog();
        }

        void TryStartChertDialog(){

            // Read after the Claim in OnFinishDialog; a count of 1 or less ends the chert step.
            var uniqGames = (int)Storage.Instance.get(key);
            if (uniqGames <= 1){
                return;
            }

            // Every gate must pass: the chertKey condition against 0 with comparators.lower, and
            // scroll_take at least prevScrollsAmount.
            var minerChert = new Condition(StorageType.Level, chertKey, 0, comparators.lower);
            if (!minerChert.Test()){
                return;
            }

            var scrollTake = new Condition(StorageType.Level, "scroll_take", prevScrollsAmount, comparators.greaterOrEqual);
            if (!scrollTake.Test()){
                return;
            }

            // The chert dialog never follows the variant with ID 2.
            if (_lastDialogId == 2){
                return;
            }
            
            // Dialog input stays blocked for the 2-second pause; then ChertDialog starts and, when
            // it finishes, claims 1 on miner_chert.
            CommonBlocker.Block(CommonBlocks.Dialog);
            Utils.SetTimeOut(()=> {
                CommonBlocker.Unblock(CommonBlocks.Dialog);
                Dialogs.DialogManager.Instance.StartDialogByName(
                    ChertDialog,
                    () => {
                        var rew2 = new Reward(StorageType.Level, chertKey, 1f);
                        rew2.Claim();
                    }
                ); 
            }, 2f);
        }

        TextAsset GetDialogueById(int dilogId) {
            var dialog = dialogVariants.FirstOrDefault(variant => variant.ID == dilogId);
            if (dialog == null) {
                return null;
            }
            return dialog.Dialog;
        }


    }


}
