/*
 * Moves a cutscene object by a fixed vector through repeated ICutsceneMoveable.MoveBy steps, then
 * raises CutsceneStepFinished so the cutscene advances.
 */
using System.Collections;
using WELSANIA.Core;
using LordAmbermaze.Core;
using UnityEngine;

namespace LordAmbermaze.Cutscenes {
	public class MoveByAction : MonoBehaviour {
		[SerializeField]
		private Vector2 _vector;
		[SerializeField]
		private GameObject _moveableCutsene;
		private ICutsceneMoveable _moveableCutscene;
		private float _delayBetweenTries = 0.4f;
		private Vector2 _destination;
		private WaitForEndOfFrame _waitEnum;

		void Start() {
			_moveableCutscene = _moveableCutsene.GetComponent<ICutsceneMoveable>();
			_waitEnum = new WaitForEndOfFrame();
		}

		public void Execute() {
			Vector3 pos = _moveableCutsene.transform.position;
			// The destination is fixed when Execute is called, e.g. from (1, 1) with _vector (0,
			// 3) it is (1, 4).
			_destination = pos + (Vector3)_vector;
			StartCoroutine(Process());
		}

		private IEnumerator Process()
		{
			Vector3 pos = _moveableCutsene.transform.position;
			var lastTry = 0f;
			// The move ends once the object is within 0.3 units of the destination.
			while (Vector2.Distance(pos, _destination) > 0.3f)
			{
				// At most one unit-direction step per 0.4 s; lastTry starts at 0, so the first
				// step fires at once if the level has run longer than that.
				if (Time.timeSinceLevelLoad - lastTry > _delayBetweenTries)
				{
					lastTry = Time.timeSinceLevelLoad;
					_moveableCutscene.MoveBy(_vector.normalized);
				}
				yield return _waitEnum;
				pos = _moveableCutsene.transform.position;
			}
			EventManager.TriggerEvent(EventList.CutsceneStepFinished);
		}
	}
}
