using HIAR.SDK.Soldatia;

namespace branerix
{
/// <summary>
/// A recognition key as the engine reports it: its id and group, status, visibility and raw pose.
/// </summary>
public interface IKEY {
	string KeyID { get; }
	string KeyGroup { get; }
	KeyStatus Status { get; set; }
	/// <summary>1 while the key is in view and recognition runs, else 0.</summary>
	int VisibleValue { get; }
	/// <summary>The pose as 16 floats, column-major, right-handed.</summary>
	float[] MatrixRawArray { get; }
	RecoResult M_RecoResult { get; }
	bool IsCloudReco { get; }
	bool IsDynamicLoad { get; }
	bool HasTarget { get; set; }
}
}
