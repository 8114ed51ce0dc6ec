/*
 * Sends the game's log output to Crashlytics: plain messages go to Crashlytics.Log, while
 * warnings, errors and tester notes are recorded as custom exceptions carrying a stack trace. The
 * Conditional attributes remove calls to the Important, normal and Detailed variants and to the
 * warnings from the build unless DEBUG_IMPORTANT, DEBUG or DEBUG_DETAILED is defined. Errors,
 * pre-error logs, tester notes and key-value pairs are always kept. Formatting goes through one
 * shared static StringBuilder, which each method clears before use.
 */
using System;
using System.Diagnostics;
using Fabric.Crashlytics;
using Object = UnityEngine.Object;
using Debug = UnityEngine.Debug;

public static class Logger {
    /// <summary>
    /// Cleared by setting Length to 0, so its buffer is reused instead of allocating for every
    /// message.
    /// </summary>
    static System.Text.StringBuilder sb = new System.Text.StringBuilder(4096);

    private static void LogInternal(bool includeStackTrace, string message, Object context) {
        if (includeStackTrace) {
            sb.Length = 0;
            sb.Append(message);
            // The " st: " marker separates the message from Environment.StackTrace in the logged
            // text.
            sb.Append(" st: ");
            sb.Append(Environment.StackTrace);
            Crashlytics.Log(sb.ToString());
        } else
            Crashlytics.Log(message);
    }

    private static void LogInternalFormat(Object context, bool includeStackTrace, string format, params object[] vals) {
        sb.Length = 0;
        // Arguments follow string.Format rules, so a format with more placeholders than values
        // throws FormatException.
        sb.AppendFormat(format, vals);
        if (includeStackTrace) {
            sb.Append(" st: ");
            sb.Append(Environment.StackTrace);
        }
        Crashlytics.Log(sb.ToString());
    }

    /// <summary>
    /// With the symbol undefined, the compiler drops the whole call, including evaluation of its
    /// arguments.
    /// </summary>
    [Conditional("DEBUG_IMPORTANT")]
    public static void LogImportant(bool includeStackTrace, string message, Object context) {
        LogInternal(includeStackTrace, message, context);
    }

    [Conditional("DEBUG_IMPORTANT")]
    public static void LogImportantFormat(Object context, bool includeStackTrace, string format, params object[] vals) {
        LogInternalFormat(context, includeStackTrace, format, vals);
    }

    [Conditional("DEBUG")]
    public static void Log(string message, Object context) {
        LogInternal(false, message, context);
    }

    [Conditional("DEBUG")]
    public static void LogFormat(Object context, string format, params object[] vals) {
        LogInternalFormat(context, false, format, vals);
    }

    [Conditional("DEBUG_DETAILED")]
    public static void LogDetailed(string message, Object context) {
        LogInternal(false, message, context);
    }

    [Conditional("DEBUG_DETAILED")]
    public static void LogDetailedFormat(Object context, string format, params object[] vals) {
        LogInternalFormat(context, false, format, vals);
    }
    
    public static void LogPreErrorLog(string message, Object context) {
        LogInternal(false, message, context);
    }

    public static void LogPreErrorLogFormat(Object context, string format, params object[] vals) {
        LogInternalFormat(context, false, format, vals);
    }

    public static void LogTesterNote(string message) {
        Crashlytics.RecordCustomException(message, "Tester Note", message);
    }

    [Conditional("DEBUG")]
    public static void LogWarning(string message, Object context) {
        // StackTrace(1, true) skips this method's own frame, so the trace begins at the caller and
        // collects file and line information where available.
        Crashlytics.RecordCustomException(message, "Warning", new System.Diagnostics.StackTrace(1, true));
    }

    [Conditional("DEBUG")]
    public static void LogWarningFormat(Object context, string format, params object[] vals) {
        sb.Length = 0;
        sb.AppendFormat(format, vals);
        Crashlytics.RecordCustomException(sb.ToString(), "Warning", new System.Diagnostics.StackTrace(1, true));
    }

    public static void LogError(string message, Object context = null) {
        Crashlytics.RecordCustomException(message, "Error", new System.Diagnostics.StackTrace(1, true));
    }

    public static void LogErrorFormat(Object context, string format, params object[] vals) {
        sb.Length = 0;
        sb.AppendFormat(format, vals);
        Crashlytics.RecordCustomException(sb.ToString(), "Error", new System.Diagnostics.StackTrace(1, true));
    }

    public static void SetKeyValue(string key, string value) {
        Crashlytics.SetKeyValue(key, value);
    }

    public static void SetKeyValue(string key, bool value) {
        // Booleans are sent as the strings "true" and "false".
        SetKeyValue(key, value ? "true" : "false");
    }
}
