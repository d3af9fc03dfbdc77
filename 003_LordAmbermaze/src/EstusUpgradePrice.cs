/*
 * Holds a serializable array of Price entries that can be set as a single field.
 */
using System;
using DG.Tweening;
using LordAmbermaze.Core;
using LordAmbermaze.Player.State;
using UnityEngine;

namespace LordAmbermaze
{
    [Serializable]
    public class EstusUpgradePrice
    {
        public Price[] price;
    }
    
}
