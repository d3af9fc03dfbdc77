/*
 * A MonoBehaviour with empty Start and Update; attaching it adds no runtime behavior.
 */
using LordAmbermaze.Battle;
using UnityEngine;
using LordAmbermaze.Core;
using WELSANIA.Core;
using LordAmbermaze.Monsters;
using LordAmbermaze.DropRewards;
using LordAmbermaze.ActiveTiles;
using LordAmbermaze.Damage;

namespace LordAmbermaze
{
	public class PlayerCollider : MonoBehaviour
	{
		void Start()
		{

		}

		void Update()
		{

		}
	}
}
