using UnityEngine;

//! Scene singleton. Subclasses declare their own private Awake, so Instance is found lazily in the scene
//! (and found again after a scene load destroyed the previous one).
public abstract class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance;

    public static T Instance
    {
        get
        {
            // Unity's null check is also true for a destroyed instance, so the next scene's one is
            // found; stays null when none exists.
            if (null == instance)
                instance = FindObjectOfType<T>();
            return instance;
        }
    }
}
