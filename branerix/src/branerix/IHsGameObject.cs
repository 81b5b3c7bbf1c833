namespace branerix
{
/// <summary>
/// A shared content object, known by the URL it was loaded from.
/// </summary>
public interface IHsGameObject {
	string Url { get; }
}
}
