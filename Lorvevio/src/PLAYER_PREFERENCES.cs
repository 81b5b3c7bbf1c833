/*
 * Constants for a shake setting: its key name and the values for on (1) and off (0).
 */
using UnityEngine;

public class PLAYER_PREFERENCES {

    public const string Shake = "CanShake";
    public const int CanShake = 1;
    public const int CannotShake = 0;
}
