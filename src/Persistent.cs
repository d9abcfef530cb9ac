/// <summary>
/// A shared box around a value. It is a class so that the same wrapper can sit in a named field and
/// in an array that rewrites it through Value (BaseOverlay.UpdateAnimation).
/// </summary>
public class Persistent<T> {
	public T Value { get; set; }
	
	public Persistent(T value)
	{
		Value = value;
	}
}
