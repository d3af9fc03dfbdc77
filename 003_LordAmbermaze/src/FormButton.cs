/*
 * Defines one tile of a FormPuzzle. Flags mark it as part of the solution, or as one that must be
 * pressed twice. Presses go to the manager set by Init, and the manager drives its highlight and
 * animator triggers.
 */
using LordAmbermaze.ActiveTiles;
using UnityEngine;


namespace LordAmbermaze
{
    public class FormButton : MonoBehaviour, IButtonTrigger
    {
        Animator _anim;
        TileButton _button;
        FormPuzzle _manager;

        [SerializeField]
        public bool isSolution = false;

        [SerializeField]
        public bool isDouble = false;

        /// <summary>
        /// Runs in the editor when inspector values change, so the solution pattern shows on the
        /// tiles while editing.
        /// </summary>
        private void OnValidate()
        {
            _button = GetComponent<TileButton>();
            if (isDouble)
            {
                DoubleHighlight();
            }
            else
            {
                SetHighlight(isSolution);
            }
        }
        private void Awake()
        {
            _anim = GetComponent<Animator>();
            _button = GetComponent<TileButton>();
        }

        internal void Init(FormPuzzle manager)
        {
            _manager = manager;
        }

        /// <summary>
        /// Presses are ignored until FormPuzzle.Start has called Init.
        /// </summary>
        public void OnTrigger()
        {
            if (_manager != null)
                _manager.OnButtonActivate(this);

        }

        public void OffTrigger()
        {
            
        }

        public void SetHighlight(bool active)
        {
            if (active )
                _button.Highlight();
            else
                _button.Unhighlight();
        }

        /// <summary>
        /// Shows the highlight meant for tiles that must be pressed twice.
        /// </summary>
        public void DoubleHighlight()
        {
            _button.DoubleHighlight();

        }

        internal void BlinkMistake()
        {
            _anim.SetTrigger("mistake");
        }

        internal void BlinkSuccess()
        {
            _anim.SetTrigger("success");
        }

        /// <summary>
        /// Plays the fail animation and blocks the tile once the puzzle has failed.
        /// </summary>
        internal void OnFail()
        {
            _anim.SetTrigger("fail");
            _button.Block();
        }

        internal void CreateEffect()
        {
        }


    }
}
