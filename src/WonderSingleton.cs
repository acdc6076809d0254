using UnityEngine;

/// <summary>
/// Base for scene components that exist once. The instance is set in Awake and reached through I.
/// </summary>
public abstract class WonderSingleton<T> : MonoBehaviour where T : WonderSingleton<T>
{
    public static T I;

    private void Awake()
    {
        // I is set first, so AwakeSingleton and anything it calls can already use it.
        I = (T)this;
        AwakeSingleton();
    }

    protected virtual void AwakeSingleton() { }
}
