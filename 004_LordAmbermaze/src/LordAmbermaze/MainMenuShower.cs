/*
 * Plays the main menu intro with DOTween. Awake snaps the characters panel, the flag and every
 * menu item to offscreen anchored positions. Start then launches three sequences that run in
 * parallel: the characters slide to 276, overshoot to 320 and settle at 300; after beforeTextDelay
 * the menu items slide to x 0; after beforeFlagDelay the flag drops to y 0, bounces to 30 and
 * returns. Awake has to run before Start so that each tween starts from the offscreen position.
 */
using DG.Tweening;
using UnityEngine;

namespace LordAmbermaze
{
    public class MainMenuShower : MonoBehaviour
    {
        [SerializeField] RectTransform characters;
    
        [SerializeField] private float appearTime1 = 0.5f;
        [SerializeField] private float appearTime2 = 0.3f;
        [SerializeField] private float appearTime3 = 0.3f;

        [SerializeField] private Ease ease1 = Ease.Linear;
        [SerializeField] private Ease ease2 = Ease.InOutCubic;
        [SerializeField] private Ease ease3 = Ease.InOutCubic;

        [SerializeField] float beforeTextDelay = 1;
        [SerializeField] float textOutTime = 1;
        [SerializeField] float delayBetweenLinesTime = 0.3f;
        [SerializeField] Ease textEase = Ease.Linear;
        
        [SerializeField] float beforeFlagDelay = 1;
        [SerializeField] RectTransform flagTransform;
        [SerializeField] float flagOutTime = 1;
        [SerializeField] float flagOutTime1 = 0.3f;
        [SerializeField] float flagOutTime2 = 0.3f;
        [SerializeField] Ease flagEase = Ease.Linear;
        [SerializeField] Ease flagEase2 = Ease.InOutCubic;
        [SerializeField] Ease flagEase3 = Ease.InOutCubic;
        
        [SerializeField] private RectTransform[] menuItems;
        void Awake()
        {
            // A duration of 0 applies the position at once, giving the Start tweens their starting
            // points.
            characters.DOAnchorPosX(1650, 0);
            flagTransform.DOAnchorPosY(450, 0);
            foreach (var rectTransform in menuItems)
            {
                rectTransform.DOAnchorPosX(-760, 0);
            }
        }

        private void Update()
        {
        }

        void Start()
        {
            Sequence mySequence = DOTween.Sequence();
            mySequence.AppendInterval(0);
            mySequence.Append(
                characters.DOAnchorPosX(276, appearTime1)
                    .SetEase(ease1)
            );
            mySequence.Append(
                characters.DOAnchorPosX(320, appearTime2)
                    .SetEase(ease2)
            );
            // SetLink ties the sequence to the characters object, so DOTween kills the sequence
            // when that object is destroyed.
            mySequence.Append(
                characters.DOAnchorPosX(300, appearTime3)
                    .SetEase(ease3)
            ).SetLink(characters.gameObject);

            Sequence textSeq = DOTween.Sequence();
            textSeq.AppendInterval(beforeTextDelay);
            textSeq.AppendInterval(0).SetLink(characters.gameObject); 
            
            
            for (var index = 0; index < menuItems.Length; index++)
            {
                var rectTransform = menuItems[index];
                // Join starts every item tween at the same moment, but each one lasts longer by
                // its index. With textOutTime 1 and delayBetweenLinesTime 0.3, item 0 takes 1 s
                // and item 2 takes 1.6 s, so lower items arrive later.
                textSeq.Join(
                    rectTransform.DOAnchorPosX(0, textOutTime + delayBetweenLinesTime*index)
                        .SetEase(textEase)
                );    
            }

            
            
            Sequence flagSequence = DOTween.Sequence();
            flagSequence.AppendInterval(beforeFlagDelay);
            flagSequence.Append(
                flagTransform.DOAnchorPosY(0, flagOutTime)
                    .SetEase(flagEase)
            );
            flagSequence.Append(
                flagTransform.DOAnchorPosY(30, flagOutTime1)
                    .SetEase(flagEase2)
            );
            flagSequence.Append(
                flagTransform.DOAnchorPosY(0, flagOutTime2)
                    .SetEase(flagEase3)
            ) .SetLink(flagTransform.gameObject);

        }
        
        /// <summary>
        /// Puts everything back offscreen through Awake, then builds new sequences through Start.
        /// </summary>
        void Replay()
        {
            Awake();
            Start();
        }
    }
}
