/*
 * Holds project-wide constants and a Log method whose empty body makes its calls output nothing.
 */
using UnityEngine;



/// <summary>
/// DEBUG情報を出力するためのクラス.
/// </summary>
public static class DebugUtil {
    public const bool TUTORIAL_VERSION = false;
    public const string IS_FIRST_LAUNCH_PREFS = "IS_FIRST_LAUNCH";

    /// <summary>
    /// sDebugフラグ.
    /// </summary>
    private const bool debug = false;

    public static void Log( string msg ) {

    }
		
    
}
