using UnityEngine;

/// <summary>
/// Returns the first T in the scene, or creates one on a new persistent object. Only a created
/// instance gets DontDestroyOnLoad.
/// </summary>
public class SingletonConstant<T> : MonoBehaviour
    where T : MonoBehaviour {

    private static T m_Instance;

    public static T Instance {
        get {
            // Lock keeps concurrent first reads from creating two objects.
            lock (m_Lock)    {
                if (m_Instance == null) {
                    m_Instance = (T)FindObjectOfType(typeof(T));
                    // Create new instance if one doesn't already exist.
                    if (m_Instance == null) {
                        // Need to create a new GameObject to attach the singleton to.
                        var singletonObject = new GameObject();
                        m_Instance = singletonObject.AddComponent<T>();
                        singletonObject.name = typeof(T).ToString() + " (Singleton)";
                        // Make instance persistent.
                        DontDestroyOnLoad(singletonObject);
                    }
                }
                return m_Instance;
            }
        }
    }
    private static bool m_ShuttingDown = false;
    private static object m_Lock = new object();

    private void OnApplicationQuit() {
        m_ShuttingDown = true;
    }

    private void OnDestroy() {
        m_ShuttingDown = true;
    }
}
