/*
 * Plays the next dialog of a numbered sequence whose progress is a counter in Level storage under
 * key, and claims a reward of 1 on that key when the dialog ends.
 */
using System.Linq;
using WELSANIA.Core;
using WELSANIA.Core.UUID;
using LordAmbermaze.Core;
using LordAmbermaze.Depot;
using UnityEngine;

namespace LordAmbermaze{
    public class CharSequenceDialog : UUID {

        public string key = "";

        public int maxPrevDialogs;
        public int maxDialog;

        [SerializeField]
        DialogVariant[] dialogVariants;


        void Start() {
            if (used_id()){
                return;
            }
            
            var rewNature = new Reward(StorageType.Level, key, 1f);
            var uniqGames = (int)Storage.Instance.get(key);

            var con = new Condition(StorageType.Level, key, maxPrevDialogs, comparators.less);
            // Once the stored count is no longer below maxPrevDialogs, save_id is called, but this
            // run still goes on to play a dialog.
            if (!con.Test()){
                save_id();
            }

            // The variant with ID count + 1 plays only if it exists and that ID is at most
            // maxDialog; with count 2 and maxDialog 5, ID 3 starts.
            var dialog = GetDialogueById(uniqGames + 1);
            if (dialog != null && uniqGames+1 <= maxDialog){
                Dialogs.DialogManager.Instance.StartDialogByName(
                    dialog,
                    OnFinishDialog
                );
            }
        }

        void OnFinishDialog() {
            var rew = new Reward(StorageType.Level, key, 1f);
            rew.Claim();   
        }

        TextAsset GetDialogueById(int dilogId) {
            // With duplicate IDs the first variant wins, and no match yields null.
            var dialog = dialogVariants.FirstOrDefault(variant => variant.ID == dilogId);
            if (dialog == null) {
                return null;
            }
            return dialog.Dialog;
        }


    }

    [System.Serializable]
    public class DialogVariant
	{
        public int ID;
        public TextAsset Dialog;
	}

}
