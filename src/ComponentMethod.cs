/*
 * Pairs a Unity component with reflected method info; it holds data only.
 */
using UnityEngine;

using System.Reflection;

using Assets._Controllable.BasicEntity;

public class ComponentMethod {
	public Component component;
	public MethodInfo methodInfo;
}
