/*
 * Declares a callback with no parameters that returns an int.
 */
using LuaInterface;

public delegate int ReturnAction();
