/*
 * Adds no members of its own; all its behaviour comes from UUID.
 */
using UnityEngine;
using WELSANIA.Core;
using WELSANIA.Core.UUID;
using LordAmbermaze.Core;

namespace LordAmbermaze.DropRewards
{
    public class DangerReward : UUID
    {
        
    }
}
