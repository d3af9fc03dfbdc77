/*
 * Shows a popup with a statue's sprite whenever that statue's lock counter event fires, and lets
 * the player dismiss it early. StatueNotification builds one StatueNotificationEl per statue from
 * the player's statue manager; each element subscribes to its own event name and forwards to the
 * shared manager. The show coroutine blocks camera blending and cut scenes, animates the popup in
 * and enables dismissal input. It then hides the popup and releases both blocks after a delay.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using WELSANIA.Core;
using LordAmbermaze.Core;
using LordAmbermaze.Player.Statues;
using UnityEngine;
using UnityEngine.UI;

namespace LordAmbermaze
{
    [Serializable]
    public class StatueNotificationEl
    {
        public Statue statue;
        private StatueNotification _manager;

        public StatueNotificationEl(StatueNotification manager, Statue statue)
        {
            _manager = manager;
            this.statue = statue;
        }

        public void Init(StatueNotification manager)
        {
            _manager = manager;
        }
        
        public void OnEnable()
        {
            // The event key embeds statue.Id, so Id 3 gives "counters:Statue:lock:3"; OnDisable
            // must build the same string to unsubscribe.
            EventManager.StartListening(string.Format("counters:Statue:lock:{0}", statue.Id), OnEvent);
        }

        public void OnDisable()
        {
            EventManager.StopListening(string.Format("counters:Statue:lock:{0}", statue.Id), OnEvent);
        }

        private void OnEvent()
        {
            _manager.OnEvent(statue);
        }
    }
    
    public class StatueNotification : MonoBehaviour
    {
        private List<StatueNotificationEl> notifications = new List<StatueNotificationEl>();
        
        public Image image;
        
        [SerializeField] private float beforeShowWait = 1f;
        [SerializeField] private float showStartWait = 2f;
        [SerializeField] private float wait = 10f;
        [SerializeField] private float afterWait = 1.5f;
        
        private Animator _anim;
        
        private bool active = false;
        
        private IEnumerator enumerator;


        void Start()
        {
            _anim = GetComponent<Animator>();
            var list = LordAmbermaze.Player.State.GameMaster.PlayerSystem.StatuesManager.GetStatues();
            foreach (var statue in list)
            {
                notifications.Add(new StatueNotificationEl(this, statue));
            }
            // Unity's OnEnable ran before Start while the list was still empty, so it is called
            // here by hand to subscribe the elements just created.
            OnEnable();
        }

        public void Update()
        {
            HandleInput();
        }

        public void HandleInput()
        {
            if (active)
            {
                if (Input.GetMouseButtonDown(0) || WELSANIA.Core.ButtonWrap.GetButtonDownS(WELSANIA.Core.CommonButtons.Use))
                {
                    WELSANIA.Core.ButtonWrap.GetButtonDown(Buttons.Skip);
                    ForceClose();
                }
            }
        }
    
        
        void OnEnable()
        {
            foreach (var el in notifications) el.OnEnable();
        }

        void OnDisable()
        {
            foreach (var el in notifications) el.OnDisable();
        }

        /// <summary>
        /// Each event starts a new coroutine and overwrites enumerator, so ForceClose stops only
        /// the most recent one.
        /// </summary>
        public void OnEvent(Statue statue)
        {
            enumerator = ShowProcess(statue);
            StartCoroutine(enumerator);
        }

        private IEnumerator ShowProcess(Statue statue)
        {

            var sprite = statue.Conf.Sprite;
            image.sprite = sprite;
            image.GetComponent<RectTransform>().sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
            // Both blocks are held from before the popup appears until afterWait seconds after it
            // hides, when HideProcess releases them.
            CommonBlocker.Block(CommonBlocks.CamBlend);
            CommonBlocker.Block(CommonBlocks.CutScene);
            yield return new WaitForSeconds(beforeShowWait);
            _anim.SetBool("show", true);
            yield return new WaitForSeconds(showStartWait);
            // Dismissal input is accepted only from here until HideProcess clears active, so
            // clicks during the show animation are ignored.
            active = true;
            yield return new WaitForSeconds(wait);
            yield return StartCoroutine(HideProcess());
        }

        IEnumerator HideProcess()
        {
            _anim.SetBool("show", false);
            active = false;
            enumerator = null;
            yield return new WaitForSeconds(afterWait);
            CommonBlocker.Unblock(CommonBlocks.CamBlend);
            CommonBlocker.Unblock(CommonBlocks.CutScene);
        }

        /// <summary>
        /// Stops the show coroutine during its open wait and runs the hide sequence directly, so
        /// the blocks are released once.
        /// </summary>
        void ForceClose()
        {
            if (active)
            {
                StopCoroutine(enumerator);
                StartCoroutine(HideProcess());
            }
        }
    }
}
