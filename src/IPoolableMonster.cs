/// <summary>
/// Gives a monster a settable CRObjectPoolDispatcher for its pool events.
/// </summary>
public interface IPoolableMonster
{
    CRObjectPoolDispatcher PoolEventDispatcher { get; set; }
}
