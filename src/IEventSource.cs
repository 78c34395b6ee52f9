public delegate void EventSourceEvent(IEventSource source);

/// <summary>
/// Something that fires OnTrigger, passing itself, for listeners such as ReceiveFromEventSource.
/// </summary>
public interface IEventSource {
	event EventSourceEvent OnTrigger;
}
