/*
 * Invokes a UnityEvent once, _waitSeconds after Start, 1 s by default.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace LordAmbermaze.Cutscenes {
	public class WaitAndDo : MonoBehaviour {
		[SerializeField]
		private float _waitSeconds = 1f;
		[SerializeField]
		private UnityEvent _event;
		
		private IEnumerator Start()
		{
			yield return new WaitForSeconds(_waitSeconds);
			_event?.Invoke();
		}
	}
}
