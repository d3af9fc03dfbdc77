/*
 * Lazily resolved MonoBehaviour singleton, one per type. The first Instance read looks for an
 * existing T in loaded scenes. If none is found, it creates a new GameObject holding T that
 * persists across scene loads. Awake then removes any later duplicate component.
 */
using UnityEngine;

namespace WELSANIA.Core
{
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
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

                        if (m_Instance == null)
                        {
                            var singletonObject = new GameObject();
                            // AddComponent runs T's Awake before m_Instance is assigned, so that
                            // Awake sees null and keeps the new component.
                            m_Instance = singletonObject.AddComponent<T>();
                            singletonObject.name = typeof(T).ToString() + " (Singleton)";

                            DontDestroyOnLoad(singletonObject);
                        }
                    }

                    return m_Instance;
                }
            }
        }

        /// <summary>
        /// Destroys only this component, not its GameObject, when another instance was resolved first.
        /// </summary>
        public virtual void Awake()
        {
            if (m_Instance != null && m_Instance != this)
                Destroy(this);
        }
    }
}
