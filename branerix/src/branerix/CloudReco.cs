namespace branerix
{
/// <summary>
/// Cloud recognition; only its result type is named, by ICloudRecoEventHandler.OnCloudComplete.
/// </summary>
public class CloudReco {
	/// <summary>
	/// The answer of one cloud recognition (no caller reads a member of it).
	/// </summary>
	public class CloudRecoResult {
	}
}
}
