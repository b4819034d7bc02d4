/*
 * Generic singleton base. The first instance's Awake stores itself in Instance and keeps its
 * GameObject across scene loads, while later duplicates destroy their own GameObject. Subclasses
 * that override Awake must call base.Awake, as BingoGameManager does.
 */
using UnityEngine;

public abstract class MonoManagerBase<T> : MonoBehaviour where T : class
{
    public static T Instance;
    protected virtual void Awake()
    {
        if (Instance == null)
        {
            Instance = this as T;
            DontDestroyOnLoad(this.gameObject);
        }
        else
        {
            Destroy(this.gameObject);
        }
    }
}
