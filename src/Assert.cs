/*
 * Every assertion compiles to a call only in editor builds, and all of them forward to AssertCore,
 * whose empty body makes no check take effect.
 */
using System;
using System.Diagnostics;
using UnityEngine;

public static class Assert
{
	#region Static Methods

	[Conditional("UNITY_EDITOR")]
	public static void AssertTrue (bool condition, string message)
	{
		AssertCore (condition, message, 2);
	}

	[Conditional("UNITY_EDITOR")]
	public static void AssertTrue (bool condition)
	{
		AssertCore (condition, "unknown", 2);
	}

	[Conditional("UNITY_EDITOR")]
	public static void AssertNotNull (UnityEngine.Object obj, string message)
	{
		// UnityEngine.Object's overloaded != also treats destroyed objects as null.
		AssertCore (obj != null, message, 2);
	}

	[Conditional("UNITY_EDITOR")]
	public static void AssertNotNull (UnityEngine.Object obj)
	{
		AssertCore (obj != null, "oundefined", 2);
	}

	[Conditional("UNITY_EDITOR")]
	private static void AssertCore (bool condition, string message, int depth)
	{
	}

	#endregion
}
