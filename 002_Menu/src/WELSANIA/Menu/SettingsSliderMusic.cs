/*
 * Moves a UI Slider at a fixed rate from two sources. One is held arrow buttons, flagged through
 * MoveDown and MoveUp and cleared on left mouse release; the other is the horizontal axis, read in
 * HandleInput. Both use unscaled time, so the slider still moves while Time.timeScale is 0.
 * HandleInput also lights the left or right arrow while the axis leans that way.
 */
using UnityEngine;
using UnityEngine.UI;
using WELSANIA.Core;

namespace WELSANIA.Menu
{
    public class SettingsSliderMusic : MonoBehaviour, WELSANIA.Menu.ISettingsItemHandler
    {
        /// <summary>
        /// Slider units per second: at 60 fps a full push adds 0.5/60, about 0.0083, per frame.
        /// </summary>
        float speed = 0.5f;
        public MenuArrow leftArrow;
        public MenuArrow rightArrow;
        Slider _slider;

        bool isMovingDown;
        bool isMovingUp;

        void Start()
        {
            _slider = GetComponent<Slider>();
        }

        public void MoveDown()
        {
            isMovingDown = true;
        }

        public void MoveUp()
        {
            isMovingUp = true;
        }

        /// <summary>
        /// Down wins if both flags are set, and the flags stay set until the left mouse button is
        /// released.
        /// </summary>
        public void Update()
        {
            float valueToAdd = 0;

            if (isMovingDown)
            {
                valueToAdd = -1;
            }
            else if (isMovingUp)
            {
                valueToAdd = 1;
            }

            // True only when a flag is set, since valueToAdd is always -1, 0 or 1.
            if (Mathf.Abs(valueToAdd) > 0.3f)
            {
                _slider.value += valueToAdd * speed*Time.unscaledDeltaTime;
            }

            if (Input.GetMouseButtonUp(0))
            {
                isMovingDown = false;
                isMovingUp = false;
            }
        }
        public void HandleInput()
        {
            // The raw axis with a 0.3 dead zone drives the value; the smoothed axis compared with
            // Utils.axis_min_value drives the arrow highlights.
            float x = InputManagerC.GetAxisRaw(InputAxis.MoveHorizontal);

            if (Mathf.Abs(x) > 0.3f)
            {
                _slider.value += x * speed*Time.unscaledDeltaTime;
            }

            if (InputManagerC.GetAxis(InputAxis.MoveHorizontal) < -Utils.axis_min_value)
            {
                leftArrow.Highlight();
            }
            else
            {
                leftArrow.Unhighlight();
            }

            if (InputManagerC.GetAxis(InputAxis.MoveHorizontal) > Utils.axis_min_value)
            {
                rightArrow.Highlight();
                // Returns early to skip the unhighlight below.
                return;
            }
            rightArrow.Unhighlight();
        }
    }
}
