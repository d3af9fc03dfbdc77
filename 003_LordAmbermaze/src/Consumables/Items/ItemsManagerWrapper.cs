/*
 * Exposes the player system's ItemsManager on a scene object, where ItemAdapter looks it up
 * through IItemsManagerWrapper.
 */
using LordAmbermaze.Core;
using LordAmbermaze.Player.State;
using UnityEngine;

namespace LordAmbermaze.Consumables.Items
{
    public class ItemsManagerWrapper : MonoBehaviour, IItemsManagerWrapper
    {
        public ItemsManager ItemsManager { get; private set; }

        public void Awake()
        {
            ItemsManager = GameMaster.PlayerSystem.ItemsManager;
        }
    }
}
