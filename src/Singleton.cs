using UnityEngine;

/// <summary>
/// The first instance to wake is Instance and survives scene loads. A later one is duplicated and goes
/// at once, unless IsReInit lets it run first.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : Singleton<T>
{
    public static T Instance { get; private set; }
    protected bool duplicated;

    protected virtual void Awake()
    {
        if (Instance == null)
        {
            Instance = (T)this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            duplicated = true;
            if (!IsReInit())
            {
                Destroy(gameObject);
            }
        }
    }

    protected virtual bool IsReInit()
    {
        return false;
    }

    public virtual void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }
}
