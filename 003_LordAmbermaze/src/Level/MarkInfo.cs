/*
 * One room mark with conditions for showing and clearing it. A mark shows unless show conditions
 * exist and fail, and counts as cleared only when clear conditions exist and pass. CouldBeCleared
 * reports whether clearing is possible at all, which needs clear conditions and one of nine mark
 * types.
 */
using System;
using LordAmbermaze.Core;
using UnityEngine;

namespace LordAmbermaze.Level
{
    [Serializable]
    public class MarkInfo
    {
        public MarkType MarkType;
        public Condition[] ClearConditions;
        public Condition[] ShowConditions;

        public MarkInfo(MarkType markType)
        {
            MarkType = markType;
        }

        public bool CouldBeCleared()
        {
            if (ClearConditions == null)
                return false;

            if (ClearConditions.Length == 0)
                return false;

            // Types outside this list return false even when clear conditions exist.
            if (MarkType != MarkType.Danger &&
                MarkType != MarkType.WallClosed &&
                MarkType != MarkType.WallOpened &&
                MarkType != MarkType.Stairs &&
                MarkType != MarkType.Chest &&
                MarkType != MarkType.GigaChest &&
                MarkType != MarkType.Exclamination &&
                MarkType != MarkType.Blum &&
                MarkType != MarkType.Varion)
                return false;

            return true;
        }

        public bool IsShowed()
        {
            if (ShowConditions == null)
                return true;

            if (ShowConditions.Length == 0)
                return true;

            return Condition.Test(ShowConditions);
        }

        public bool IsCleared()
        {
            if (ClearConditions == null)
                return false;

            if (ClearConditions.Length == 0)
                return false;

            return Condition.Test(ClearConditions);
        }
    }
}
