/// <summary>
/// A pending operation that can be cancelled; CloudRecoItem keeps one and calls Abort to stop it.
/// </summary>
public interface ILoadingStream
{
    void Abort();
}
