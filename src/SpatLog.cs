/*
 * Writes method traces under one fixed module name. An instance created in a using block traces
 * ENTER when constructed and EXIT when disposed, each only if INFO tracing is enabled at that
 * moment. The static Trace writes a message at any chosen level.
 */
using System;
using TalleRia.InterActive.Internal;

namespace TalleRia.InterActive.SpeechAccuracyTrainer.Internal
{
	internal class SpatLog : IDisposable
	{
		private string className = "";
		private string methodName = "";

		private static string ms_sModuleName = "SpeechAccuracyTrainer";

		public SpatLog(string className, string method, string param)
		{
			// When tracing is off, the names stay empty; if tracing turns on before Dispose, the
			// EXIT line is written with empty class and method names.
			if (!SmIaTrace.IsEnabled(ms_sModuleName, SmIaErrorLevel.SMIA_ERROR_LEVEL_INFO))
			{
				return;
			}

			this.className = className;
			this.methodName = method;
			MethodTrace(String.Format("ENTER {0}", className), method, param);
		}

		public SpatLog(string className, string method)
			: this(className, method, String.Empty)
		{
		}

		public void Dispose()
		{
			if (!SmIaTrace.IsEnabled(ms_sModuleName, SmIaErrorLevel.SMIA_ERROR_LEVEL_INFO))
			{
				return;
			}

			MethodTrace(String.Format("EXIT {0}", className), methodName, "");
		}

		internal static void MethodTrace(string className, string method)
		{
			MethodTrace(className, method, "");
		}

		internal static void MethodTrace(string className, string method, string param)
		{
			SmIaTrace.Write(ms_sModuleName, className + "::" + method, param, SmIaErrorLevel.SMIA_ERROR_LEVEL_INFO);
		}

		internal static void Trace(string className, string method, string text, SmIaErrorLevel level)
		{
			SmIaTrace.Write(ms_sModuleName, className + "::" + method, text, level);
		}
	}
}
