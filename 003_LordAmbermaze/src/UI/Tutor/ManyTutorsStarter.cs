/*
 * Starts one tutorial when its object enters the scene, unless testers skip tutors or the tutor
 * channel is blocked.
 */
using System.Collections;
using WELSANIA.Core;
using LordAmbermaze.Core;
using LordAmbermaze.UI.Admin;
using UnityEngine;

namespace LordAmbermaze.UI.Tutor
{
    public class ManyTutorsStarter : MonoBehaviour
    {
        public ManyTutorsManager.ManyTutorType type;
        
        public IEnumerator Start()
        {
            // The one-frame wait lets every other object's Start in this frame run before the skip
            // and blocker checks.
            yield return null;

            if (AdminSettings.SkipTutors)
                yield break;

            if(CommonBlocker.IsBlocked(CommonBlocks.BussyByManyTutors))
                yield break;

            ManyTutorsManager.Instance.ActivateTutor(type);
        }
    }
}
