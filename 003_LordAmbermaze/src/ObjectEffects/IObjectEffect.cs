/*
 * Effects played on a game object, chosen by Type, that call back when done; ExecutePos plays one
 * at a given position.
 */
using System;
using LordAmbermaze.Core;
using UnityEngine;

namespace LordAmbermaze.ObjectEffects
{
    public interface IObjectEffect
    {
        ObjectEffectType Type { get; }
        void Execute(GameObject gameObj, Action callback);
        void ExecutePos(GameObject gameObj, Vector2 pos, Action callback);
    }
}
