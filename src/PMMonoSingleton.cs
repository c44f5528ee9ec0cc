using UnityEngine;

/// <summary>
/// One live component of T. Instance finds it when none is held yet, and reads null once it is destroyed.
/// Subclasses keep their own Awake; Start and OnDestroy hand on to _Start and _OnDestroy.
/// </summary>
public class PMMonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T s_instance;

    public static T Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = FindObjectOfType<T>();
            }
            return s_instance;
        }
    }

    void Start()
    {
        _Start();
    }

    void OnDestroy()
    {
        _OnDestroy();
    }

    protected virtual void _Start()
    {
    }

    protected virtual void _OnDestroy()
    {
    }
}
