/*
 * Serializable settings for one drop: its type, its amount, and a chance that defaults to 1.
 */
using System;
using LordAmbermaze.Core;
using UnityEngine;

namespace LordAmbermaze.DropRewards
{
    [Serializable]
    public class SimpleDrop
    {
        public DropType _dropType;
        public int _amount;
        public float _dropChance = 1f;
    }
}
