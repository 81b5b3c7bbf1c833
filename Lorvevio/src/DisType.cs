/// <summary>
/// Reason codes for a dropped connection.
/// </summary>
public enum DisType{
    Exception =0,
    Disconnect=1,
}
