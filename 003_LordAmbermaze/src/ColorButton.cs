/*
 * Links one colored tile button to a ColorPuzzle. Once Init stores the manager, a trigger asks it
 * to highlight buttons of this color and reports the press, and release asks it to clear that
 * highlight; SetHighlight, the blinks and OnFail act on the TileButton and Animator taken in
 * Awake.
 */
using LordAmbermaze.ActiveTiles;
using UnityEngine;

namespace LordAmbermaze
{
	public class ColorButton : MonoBehaviour, IButtonTrigger
	{
		public PuzzleColor color;

		private Animator _anim;
		private TileButton _button;
		private ColorPuzzle _manager;

		void Awake()
		{
			_anim = GetComponent<Animator>();
			_button = GetComponent<TileButton>();
		}

		internal void Init(ColorPuzzle manager)
		{
			this._manager = manager;
		}

		public void OnTrigger()
		{
			// Presses that arrive before Init are ignored.
			if (_manager != null)
			{
				_manager.HighlightButtons(color, true);
				_manager.OnButtonActivate(this);
			}
		}

		public void OffTrigger()
		{
			if (_manager != null)
			{
				_manager.HighlightButtons(color, false);
			}
		}

		public void SetHighlight(bool active)
		{
			if (active)
			{
				_button.Highlight();
			}
			else
			{
				_button.Unhighlight();
			}
		}

		internal void BlinkMistake()
		{
			_anim.SetTrigger("mistake");
		}
		
		internal void BlinkSuccess()
		{
			_anim.SetTrigger("success");
		}

		internal void OnFail()
		{
			_anim.SetTrigger("fail");
			_button.Block();
		}
	}
}
