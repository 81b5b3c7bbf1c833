/// <summary>
/// none is 0, so it is the default.
/// </summary>
public enum ModelType
{
    none = 0,
    Gyro = 1,
    Static = 2
}

/// <summary>
/// Reason codes for a dropped connection.
/// </summary>
public enum DisType{
    Exception =0,
    Disconnect=1,
}
