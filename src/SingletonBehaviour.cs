/*
 * Returns the scene's T if one exists, otherwise creates a persistent GameObject holding a new T.
 * The result is cached and looked up again once destroyed.
 */
using UnityEngine;

public class SingletonBehaviour<T> : MonoBehaviour where T : Component
{
    static T s_Instance;

    public static T Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = FindObjectOfType<T>();
            }
            if (s_Instance == null)
            {
                var go = new GameObject(typeof(T).Name);
                DontDestroyOnLoad(go);
                s_Instance = go.AddComponent<T>();
            }
            return s_Instance;
        }
    }
}
