/// <summary>
/// The event passed to a DataEventHandlerFunction. It carries nothing yet.
/// </summary>
public class CEvent {
}
