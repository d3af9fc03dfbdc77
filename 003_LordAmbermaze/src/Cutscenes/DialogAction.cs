/*
 * Starts a dialog from a TextAsset through DialogManager and invokes onFinish when the dialog
 * ends.
 */
using LordAmbermaze.Core;
using LordAmbermaze.Dialogs;
using UnityEngine;
using UnityEngine.Events;

namespace LordAmbermaze.Cutscenes {
	public class DialogAction : MonoBehaviour {
		[SerializeField]
		private TextAsset dialog;
		[SerializeField]
		private Reward reward;
		[SerializeField]
		private Condition[] conditions;
		[SerializeField]
		private bool cutsceneDialog;
		[SerializeField]
		private UnityEvent onFinish;
		
		public void Execute() {
      if (dialog == null) {
				return;
			}
			if (conditions != null && conditions.Length != 0) {
				// The dialog is skipped when the conditions pass.
				if (Condition.Test(conditions)) {
					return;
				}
			}
			DialogManager.Instance.StartDialogByName(dialog, DoOnFinish, cutsceneDialog);
			// The reward is claimed as soon as the dialog starts, not when it finishes.
			if (reward != null) {
				reward.Claim();
			}
		}

		private void DoOnFinish()
		{
			onFinish?.Invoke();
		}
	}
}
