/*
 * Shows a map hint through the child Animator's show flag while the player stands in the trigger,
 * and hides it when the player leaves. Opening the map calls save_id and hides the hint, and
 * trigger entries are ignored while used_id returns true.
 */
using System;
using WELSANIA.Core;
using UnityEngine;

namespace LordAmbermaze.Teleport
{
    public class MapTextTrigger : WELSANIA.Core.UUID.UUID
    {
        private Animator _anim;
        private bool _active = false;

        private void Start()
        {
            _anim = GetComponentInChildren<Animator>();
            
            // OnMapOpen runs on each OpenMap event and calls save_id every time.
            EventManager.StartListening(CommonEventList.OpenMap, OnMapOpen);
        }

        private void OnMapOpen()
        {
            save_id();
            _anim.SetBool("show", false);
        }

        private void OnTriggerEnter2D(Collider2D collider)
        {
            if (!collider.tag.Equals("Player")) return;
            
            if (used_id()) return;
            
            _anim.SetBool("show", true);
        }
        
        private void OnTriggerExit2D(Collider2D collider)
        {
            if (!collider.tag.Equals("Player")) return;
            
            _anim.SetBool("show", false);
        }
        
        
    }
}
