/*
 * Shows a floating text for gold gains. Each gold resource event rereads stored persistent gold,
 * and any rise over the last shown baseline builds up in one pooled FlyingText. Once no event has
 * come for delay seconds, Update sends the summed amount off and clears the current text. Finished
 * texts return to the pool through OnTextMoveFinish.
 */
using WELSANIA.Core;
using LordAmbermaze.Depot;
using Febucci.UI;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Pool;

namespace LordAmbermaze.Player
{
    public class CoinsCounter : MonoBehaviour
    {
        [SerializeField] private GameObject textPrefab;
        [SerializeField] private float delay = .5f;
        [SerializeField] public float fadeInTime;
        [SerializeField] public float fadeOutTime;
        [SerializeField] public float delayBetweenFade;
        [SerializeField] public float distance;
        private float lastAddGoldTime;
        private int currentGoldAmount;
        private int lastGoldAmount;
        private IObjectPool<FlyingText> textsPool;
        private FlyingText currentText;

        private int StorageGold => (int) Storage.Instance.get(StorageType.Persistent, ResType.Gold);

        private void Start() {
            WELSANIA.Core.EventManager.StartListening("resource:" + ResType.Gold, OnAddGold);
            lastGoldAmount = StorageGold;
            // The UnityEngine.Pool pool has only a create function, with collection check on,
            // capacity 10 and max 10000. Activation happens in OnAddGold and deactivation in
            // OnTextMoveFinish.
            textsPool = new ObjectPool<FlyingText>(CreateNewText, null, null, null, true, 10, 10000);
        }

        private void Update()
        {
            // With delay 0.5 and baseline 10, gold going to 12 and then to 15 within half a second
            // shows 2, then 5. Half a second after the last event, one text moves off carrying 5.
            if (currentGoldAmount > lastGoldAmount && Time.time - lastAddGoldTime > delay)
            {
                StartMoveText();
            }
        }

        private void StartMoveText()
        {
            int amoutToAdd = currentGoldAmount - lastGoldAmount;
            lastGoldAmount = currentGoldAmount;
            currentText.StartMove(amoutToAdd);
            currentText = null;
        }

        private FlyingText CreateNewText()
        {
            FlyingText flyingText = Instantiate(textPrefab, transform.position, Quaternion.identity, null).GetComponent<FlyingText>();
            flyingText.Init(this);
            return flyingText;
        }

        public void OnTextMoveFinish(FlyingText flyingText)
        {
            flyingText.gameObject.SetActive(false);
            textsPool.Release(flyingText);
        }

        private void OnAddGold()
        {
            lastAddGoldTime = Time.time;
            currentGoldAmount = StorageGold;
            int amoutToAdd = currentGoldAmount - lastGoldAmount;
            // A loss only resyncs the baseline and shows nothing.
            if (amoutToAdd < 0)
            {
                lastGoldAmount = currentGoldAmount;
                return;
            }
            if (currentText == null)
            {
                currentText = textsPool.Get();
                currentText.gameObject.SetActive(true);
                currentText.transform.position = transform.position;
                currentText.transform.SetParent(transform);
                currentText.Show(amoutToAdd);

            }
            else
            {
                // The amount is measured from lastGoldAmount, so the text shows the running total
                // since the baseline, not the latest step.
                currentText.UpdateText(amoutToAdd);
            }
        }
    }
}
