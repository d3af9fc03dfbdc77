/*
 * Holds a serialized TextMeshPro reference; its Start and OnChange bodies are empty.
 */
using TMPro;
using UnityEngine;

namespace LordAmbermaze.KillStreaks
{
	public class KillStreaksUI: MonoBehaviour
	{
		[SerializeField] private TextMeshProUGUI _textMesh;



		void Start() { }

		private void OnChange()
		{
		}
	}
}
