/*
 * Empty type joining Base and IManager; GameManager and ResourceManager derive from it.
 */
using UnityEngine;


public class Manager : Base, IManager
{}
