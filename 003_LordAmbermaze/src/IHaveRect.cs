using UnityEngine;

namespace LordAmbermaze
{
	/// <summary>
	/// An element whose RectTransform others place things over or move.
	/// </summary>
	public interface IHaveRect
	{
		RectTransform RectTransform { get; }
	}
}
