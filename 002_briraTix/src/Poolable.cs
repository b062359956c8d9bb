using System;

/// <summary>
/// An object SimplePooling hands out and takes back: it takes its data on each get and raises
/// OnRecycle when recycled, so its pool can keep it.
/// </summary>
public interface Poolable
{
    void AssignData(string data = null);

    void Recycle();

    event Action<object> OnRecycle;

    event Action OnDestroyed;
}
