using UnityEngine;

/// <summary>
/// suport move position and direction relate with camera
/// </summary>
public interface IRelativeMoveTarget
{
    /// <summary>
    /// when run move relative cemera mode mode
    /// set this target to move on target relate with main camera;
    /// </summary>
    /// <param name="isCenter"> true : move in axis of screen center </param>
    void enableRelativeMove(bool isCenter=false);
    /// <summary>
    /// Ends the camera-relative movement started by enableRelativeMove.
    /// </summary>
    void disableRelativeMove();
}
