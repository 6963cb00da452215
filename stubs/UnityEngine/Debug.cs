// Stand-in for Unity's Debug (engine not rebuilt): Log and LogWarning print only when env UNITY_LOG=1
// (Log to stdout, warnings to stderr); errors and exceptions always go to stderr. Everything is kept in Host.Logs.
using System;

namespace UnityEngine {
	public static partial class Debug {
		static readonly bool verbose = Environment.GetEnvironmentVariable("UNITY_LOG") == "1";

		static void Keep(string line) { lock (Host.Logs) Host.Logs.Add(line); }
		public static void Log(object message) { string s = "" + message; Keep(s); if (verbose) Console.Out.WriteLine(s); }
		public static void LogWarning(object message) { string s = "Warning: " + message; Keep(s); if (verbose) Console.Error.WriteLine(s); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogError(object message) {
			string s = "Error: " + message;
			Keep(s);
			lock (Host.Errors) Host.Errors.Add("" + message);
			Console.Error.WriteLine(s);
		}
		public static void LogException(Exception exception) { LogError(exception.GetType().Name + ": " + exception.Message + "\n" + exception.StackTrace); }
	}
}
