/*
 * Holds the position, move connector, slot type and battle collider for one tile.
 */
using UnityEngine;
using LordAmbermaze.Core.Enums;

namespace LordAmbermaze.Core
{
    public class TileData
    {
        public TileData(Vector2 pos, IMoveConnector moveConnector, SlotType slotType, IBattleCollider battleCollider = null)
        {
            this.pos = pos;
            this.moveConnector = moveConnector;
            this.slotType = slotType;
            // A collider passed in explicitly wins; otherwise it is taken from the move connector,
            // and it stays null when both are null.
            this.BattleCollider = battleCollider ?? moveConnector?.BattleCollider;
        }

        public Vector2 pos;
        public IMoveConnector moveConnector {get;set;}
        public SlotType slotType;
        public IBattleCollider BattleCollider {get;set;}

    }
}
