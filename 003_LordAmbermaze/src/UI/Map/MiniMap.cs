/*
 * Slides a minimap panel in and out and scrolls its map to the current room. Gate, screen, dialog
 * and map events each re-check whether the minimap should show. It shows only when the gates are
 * open, the main map is closed and none of the three blocks is set. It then tweens the panel's x
 * position. SetPos turns a position into room grid coordinates and offsets the map by a fixed step
 * per room.
 */
using WELSANIA.Core;
using DG.Tweening;
using LordAmbermaze.Core;
using LordAmbermaze.Level;
using LordAmbermaze.Player.State;
using UnityEngine;

namespace LordAmbermaze.UI.Map
{
    public class MiniMap
    {
        Transform mapTransform;
        Transform anim;
        Vector2 startPos;
        private bool mapOpened
        {
            get { return GameMaster.GatesOpened && !mainMapOpened && !CommonBlocker.IsBlocked(CommonBlocks.EnoughChecks1) && !CommonBlocker.IsBlocked(CommonBlocks.EnoughCheck4) && !CommonBlocker.IsBlocked(CommonBlocks.EnoughCheck3); }
        }
        /// <summary>
        /// One room step moves the map by about (-147.05, -86.83), so room (2, 1) sits at roughly
        /// (-294.1, -86.83) plus startPos.
        /// </summary>
        Vector2 delta = new Vector2(-98.033f, -57.8875f) * 1.5f;
        bool mainMapOpened;

        bool lastGatesState = true;

        public MiniMap(LevelConfig levelConfig, Transform mapTransform, Transform anim)
        {
            this.anim = anim;
            this.mapTransform = mapTransform;
            startPos = levelConfig.MiniMapStartPos;
            EventManager.StartListening(EventList.GatesChanged, UpdateGatesState);
            EventManager.StartListening(EventList.ScreenShow, UpdateState);
            EventManager.StartListening(EventList.DialogOpen, UpdateState);
            EventManager.StartListening(EventList.DialogClose, UpdateState);
            EventManager.StartListening(EventList.MapOpen, UpdateState);
            EventManager.StartListening(EventList.MapClose, UpdateState);
        }

        public void SetPos(Vector2 pos)
        {
            var roomPos = LevelManager.Instance.GetRoomDataByPos(pos.ToInt2()).Pos;
            this.mapTransform.localPosition = new Vector2(roomPos.x * delta.x, roomPos.y * delta.y) + startPos;
        }

        public void OnMapOpen(bool show)
        {
            mainMapOpened = show;
            UpdateState();
        }

        private void UpdateGatesState()
        {
            // This reacts only to a real change in gate state. Because lastGatesState starts as
            // true, a first event with the gates open does nothing.
            if (GameMaster.GatesOpened != lastGatesState)
            {
                UpdateState();
                lastGatesState = GameMaster.GatesOpened;
            }
        }

        private void UpdateState()
        {
            if (anim == null)
                return;

            if (mapOpened)
            {
                anim.DOLocalMoveX(786.6985f, 0.3f).SetUpdate(true);
            }
            else
                anim.DOLocalMoveX(1055f, 0.3f).SetUpdate(true);
        }
    }
}
