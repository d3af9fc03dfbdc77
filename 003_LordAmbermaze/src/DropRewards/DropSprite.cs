/*
 * Serializable inspector pair linking a DropType to a Sprite.
 */
using LordAmbermaze.Core;
using System;
using UnityEngine;

namespace LordAmbermaze.DropRewards
{
    [Serializable]
    public class DropSprite
    {
        public DropType _dropType;
        public Sprite sprite;
    }
}
