using UnityEngine;

namespace LordAmbermaze.Cutscenes {
	/// <summary>
	/// Something a cutscene step can move or turn by a unit direction.
	/// </summary>
	public interface ICutsceneMoveable {
		void MoveBy(Vector2 direction);
	}
}
