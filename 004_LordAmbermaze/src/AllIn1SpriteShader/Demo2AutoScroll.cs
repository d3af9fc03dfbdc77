/*
 * Cycles through the descendants of this object, showing one at a time for an equal share of
 * totalTime. Start hides every descendant, moves each to its parent's origin, divides totalTime by
 * the transform count, and starts a coroutine that loops forever over the shared children array.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace AllIn1SpriteShader
{
    public class Demo2AutoScroll : MonoBehaviour
    {
        Transform[] children;
        public float totalTime;

        public GameObject sceneDescription;

        void Start()
        {
            sceneDescription.SetActive(false);

            Camera.main.fieldOfView = 60f;
            children = GetComponentsInChildren<Transform>();

            for(int i = 0; i < children.Length; ++i)
            {
                if(children[i].gameObject != this.gameObject)
                {
                    children[i].gameObject.SetActive(false);
                    children[i].localPosition = Vector3.zero;
                }
            }

            // Length includes this object's own transform, so with three descendants and totalTime
            // 12, each one shows for 3 seconds.
            totalTime /= children.Length;
            StartCoroutine(ScrollElements());
        }

        IEnumerator ScrollElements()
        {
            int index = 0;

            while(true)
            {
                if (children[index].gameObject == this.gameObject)
                {
                    index = (index + 1) % children.Length;
                    continue;
                }

                children[index].gameObject.SetActive(true);
                yield return new WaitForSeconds(totalTime);
                children[index].gameObject.SetActive(false);

                index = (index + 1) % children.Length;
            }
        }
    }
}
