/*
 * Declares OnConnectionMove with a moved flag, and RegisterNextMove, which takes a HashSet of
 * strings and returns an int.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LordAmbermaze.Core
{
	public interface IMoveConnecteable
	{
		void OnConnectionMove(bool moved);
		int RegisterNextMove(HashSet<string> moveSet);
	}
}
