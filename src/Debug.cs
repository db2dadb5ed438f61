/*
 * Global-namespace classes that call Debug, such as CDnetworkMgr, resolve the name to this class
 * instead of UnityEngine.Debug. Each [Conditional("ENABLE_LOG")] method forwards to Unity only
 * when that symbol is defined. When it is absent, the compiler removes the calls along with the
 * evaluation of their arguments.
 */
using System;
using System.Diagnostics;
using UnityEngine;

//커스텀 디버그
public static class Debug
{
    /// <summary>
    /// This property is not conditional, so it works in every build.
    /// </summary>
    public static bool isDebugBuild
    {
        get { return UnityEngine.Debug.isDebugBuild; }
    }

    [Conditional("ENABLE_LOG")]
    public static void Log(object message)
    {
        UnityEngine.Debug.Log(message);
    }

    [Conditional("ENABLE_LOG")]
    public static void Log(object message, UnityEngine.Object context)
    {
        UnityEngine.Debug.Log(message, context);
    }

    [Conditional("ENABLE_LOG")]
    public static void LogError(object message)
    {
        UnityEngine.Debug.LogError(message);
    }

    [Conditional("ENABLE_LOG")]
    public static void LogError(object message, UnityEngine.Object context)
    {
        UnityEngine.Debug.LogError(message, context);
    }

    [Conditional("ENABLE_LOG")]
    public static void LogWarning(object message)
    {
        UnityEngine.Debug.LogWarning(message);
    }

    [Conditional("ENABLE_LOG")]
    public static void LogWarning(object message, UnityEngine.Object context)
    {
        UnityEngine.Debug.LogWarning(message, context);
    }

    [Conditional("ENABLE_LOG")]
    public static void DrawLine(Vector3 start, Vector3 end, Color color = new Color(), float duration = 0.0f, bool depthTest = true)
    {
        UnityEngine.Debug.DrawLine(start, end, color, duration, depthTest);
    }

    [Conditional("ENABLE_LOG")]
    public static void DrawRay(Vector3 start, Vector3 dir, Color color = new Color(), float duration = 0.0f, bool depthTest = true)
    {
        UnityEngine.Debug.DrawRay(start, dir, color, duration, depthTest);
    }

    /// <summary>
    /// Throws a plain Exception when the condition fails and ENABLE_LOG is defined; without the
    /// symbol, the call and its condition are removed.
    /// </summary>
    [Conditional("ENABLE_LOG")]
    public static void Assert(bool condition)
    {
        if (!condition)
        {
            throw new Exception();
        }
    }

    [Conditional("ENABLE_LOG")]
    public static void Assert(bool condition, string message)
    {
        if (!condition)
        {
            throw new Exception(message);
        }
    }

    [Conditional("ENABLE_LOG")]
    public static void LogWarningFormat(string format, params object[] args)
    {

    }

    [Conditional("ENABLE_LOG")]
    public static void LogWarningFormat(UnityEngine.Object context, string format, params object[] args)
    {

    }
}
