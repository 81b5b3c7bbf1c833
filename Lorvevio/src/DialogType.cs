/*
 * Lists the dialog kinds, none through Editor, with values 0 to 5.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Object = UnityEngine.Object;
using LuaInterface;

public enum DialogType
{
    none,
    Bottom,
    Top,
    Notice,
    PPI,
    Editor,
}
