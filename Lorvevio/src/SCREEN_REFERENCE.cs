/*
 * Fixed 750 by 1334 reference size, given as two int constants and a Vector2 built from them.
 */
using UnityEngine;

/// <summary>
/// 屏幕参照， 原始大小
/// </summary>
public class SCREEN_REFERENCE {
	public const int SCREEN_WIDTH = 750;

	public const int SCREEN_HEIGHT = 1334;

	static public Vector2 SCREEN_RECT = new Vector2(SCREEN_WIDTH, SCREEN_HEIGHT);
}
