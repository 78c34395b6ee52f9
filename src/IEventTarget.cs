/// <summary>
/// Something that an event source or an action can trigger.
/// </summary>
public interface IEventTarget {
	void Trigger();
}
