/*
 * A value-out-of-maximum bar that can be hidden and raises OnChange with two floats.
 */
using System;

namespace LordAmbermaze.UI.ProgressBar
{
    public interface IProgressBar
    {
        event Action<float, float> OnChange;

        void Init(float value, float maxValue);
        void SetValue(float value, float maxValue);
        void SetVisibility(bool visibility);
    }
}
