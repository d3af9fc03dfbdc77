/*
 * Declares a window element built on IHaveRect. It has a highlight GameObject, activation and
 * visibility calls, and a CustomUpdate that takes a use flag and a Deactivate callback.
 */
using System;
using UnityEngine;

namespace LordAmbermaze
{
	public interface IWindowElement : IHaveRect
	{
		GameObject highlightObj { get; }
		void CustomUpdate(bool useItemPressed, Action Deactivate);
		void Activate();
		void Deactivate();
		void Hide();
		void SetActive(bool active);
		void AnimActivate();
		void OpenWindow();
	}
}
