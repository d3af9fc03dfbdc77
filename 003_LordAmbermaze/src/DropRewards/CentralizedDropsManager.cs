/*
 * Routes drop requests to one handler per DropSource, using a table built once from the
 * constructor's handlers array.
 */
using System.Collections.Generic;
using System.Linq;
using LordAmbermaze.Core;
using UnityEngine;

namespace LordAmbermaze.DropRewards
{
    public class CentralizedDropsManager
    {
        private Dictionary<DropSource, ICentralizedDropHandler> _handlersDict = new Dictionary<DropSource, ICentralizedDropHandler>();
        
        public CentralizedDropsManager(ICentralizedDropHandler[] handlers)
        {
            // ToDictionary throws if two handlers report the same DropSource, so each source may
            // have only one handler.
            _handlersDict = handlers.ToDictionary(handler => handler.DropSource, handler => handler);
        }
        
        public void Drop(DropSource dropSource, Vector2 position, Vector2[] customDirections)
        {
            // Sources with no registered handler are silently ignored.
            if (_handlersDict.TryGetValue(dropSource, out var handler))
                handler.Drop(position, customDirections);
        }
    }
}
