/*
 * Item effect whose Activate only defers to the base ItemEffect implementation.
 */
using LordAmbermaze.Core;
using LordAmbermaze.Player.State;
using UnityEngine;

namespace LordAmbermaze.Consumables.Items.Effects
{
    public class RepairEffect : ItemEffect
    {
        public override void Activate(System.Action callback)
        {
            base.Activate(callback);
        }
    }
}
