using UnityEngine;

/// <summary>
/// An object that lives for the whole game and runs coroutines for code that has no active
/// object of its own.
/// </summary>
public class CoroutineRunner : MonoBehaviour
{
    private static CoroutineRunner s_instance;

    public static CoroutineRunner Instance
    {
        get
        {
            if (s_instance == null)
            {
                var go = new GameObject("CoroutineRunner");
                DontDestroyOnLoad(go);
                s_instance = go.AddComponent<CoroutineRunner>();
            }
            return s_instance;
        }
    }
}
