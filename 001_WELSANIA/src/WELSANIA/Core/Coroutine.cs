/*
 * Starts coroutines from static code by running them on the lazily resolved Coroutine singleton.
 */
using System.Collections;

namespace WELSANIA.Core
{
    public class Coroutine : Singleton<Coroutine>
    {
        public static void Start(IEnumerator routine)
        {
            Instance.StartCoroutine(routine);
        }
    }
}
