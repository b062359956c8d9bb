/// <summary>
/// A pooled GameObject component that registers its own prefab and is keyed by its hashed name.
/// </summary>
public interface PoolableRegisters
{
    void RegisterForPooling();

    int GetHashedName();
}
