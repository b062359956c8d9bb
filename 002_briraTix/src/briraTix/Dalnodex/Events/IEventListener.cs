namespace briraTix.Dalnodex.Events
{
    /// <summary>
    /// Implemented once per event type a listener handles; EventBus.Subscribe finds these and
    /// PostEvent calls HandleEvent.
    /// </summary>
    public interface IEventListener<T>
    {
        void HandleEvent(T message);
    }
}
