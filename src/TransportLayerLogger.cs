/*
 * Writes Unity console messages with a "TransportLayer" prefix and an optional label. The Log and
 * LogFormat overloads carry Conditional("CG_TL_LOGS"), so the compiler drops their calls,
 * arguments included, unless that symbol is defined; the LogError variants always print.
 */
using System.Diagnostics;

using UnityEngine;
using Debug = UnityEngine.Debug;

namespace DalraVo.TransportLayer
{
    /// <summary>
    /// Custom logger for TransportLayer.
    /// </summary>
    internal class TransportLayerLogger
    {
        [Conditional("CG_TL_LOGS")]
        public static void Log(string message)
        {
            Debug.LogFormat("TransportLayer -> {0}", message);
        }

        [Conditional("CG_TL_LOGS")]
        public static void LogFormat(string format, params object[] args)
        {
            // string.Format throws if the format refers to more arguments than are given.
            Debug.LogFormat("TransportLayer -> {0}", string.Format(format, args));
        }

        [Conditional("CG_TL_LOGS")]
        public static void Log(string label, string message)
        {
            // For label "Ads" and message "ready" this prints "TransportLayer - Ads -> ready".
            Debug.LogFormat("TransportLayer - {0} -> {1}", label, message);
        }

        [Conditional("CG_TL_LOGS")]
        public static void LogFormat(string label, string format, params object[] args)
        {
            Debug.LogFormat("TransportLayer - {0} -> {1}", label, string.Format(format, args));
        }

        /// <summary>
        /// Not conditional, so errors print in every build.
        /// </summary>
        public static void LogError(string message)
        {
            Debug.LogErrorFormat("TransportLayer -> {0}", message);
        }

        public static void LogErrorFormat(string format, params object[] args)
        {
            Debug.LogErrorFormat("TransportLayer -> {0}", string.Format(format, args));
        }

        public static void LogError(string label, string message)
        {
            Debug.LogErrorFormat("TransportLayer - {0} -> {1}", label, message);
        }

        public static void LogErrorFormat(string label, string format, params object[] args)
        {
            Debug.LogErrorFormat("TransportLayer - {0} -> {1}", label, string.Format(format, args));
        }
    }
}
