/*
 * Serializable inspector pair linking a drop prefab to its DropType.
 */
using System;
using LordAmbermaze.Core;
using UnityEngine;

namespace LordAmbermaze.DropRewards
{
    [Serializable]
    public class DropElement
    {
        public GameObject _prefab;
        public DropType _dropType;
    }
}
