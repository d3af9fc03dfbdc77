/*
 * Resolves the per-type instance by searching loaded scenes on first Instance read, but never
 * creates one: with no T present, Instance stays null and each read searches again.
 */
using UnityEngine;

namespace WELSANIA.Core
{
    public class SingletonOne<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static object m_Lock = new object();
        private static T m_Instance;
        public static T Instance
        {
            get
            {
                lock (m_Lock)
                {
                    if (m_Instance == null)
                    {
                        m_Instance = (T)UnityEngine.Object.FindObjectOfType(typeof(T));
                    }
                    return m_Instance;
                }
            }
        }

        public virtual void Awake()
        {
            if (m_Instance != null && m_Instance != this)
                Destroy(this);
        }
    }
}
