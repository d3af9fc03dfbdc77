/*
 * Wraps a LevelManager and, for rooms that it reports as carrying a Question mark, builds a
 * Condition from the given string.
 */
using UnityEngine;
using LordAmbermaze.Core;
using LordAmbermaze.Depot;
using LordAmbermaze.Level;
using LordAmbermaze.Player;

namespace LordAmbermaze.Secrets
{
    public class SecretPlaceHandler
    {
        private readonly LevelManager _levelManager;

        public SecretPlaceHandler(LevelManager levelManager)
        {
            _levelManager = levelManager;
        }
        
        public void Check(RoomData roomData, string conditionStr)
        {
            // Unmarked rooms return before the string is parsed.
            if (!_levelManager.HaveRoomMark(roomData, MarkType.Question))
                return;
            
            var condition = new Condition(conditionStr);
        }
    }
}
