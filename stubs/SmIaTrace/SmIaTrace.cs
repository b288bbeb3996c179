/*
 * Stand-in for the maker's tracing library (namespace TalleRia.InterActive.Internal), which
 * can't be had here. It writes each trace line to standard error. The environment variable
 * SMIA_TRACE names the levels that are on, separated by commas (INFO, WARNING, ERROR, or ALL);
 * when it is not set, only ERROR is on.
 */
using System;

namespace TalleRia.InterActive.Internal
{
	public enum SmIaErrorLevel
	{
		SMIA_ERROR_LEVEL_INFO,
		SMIA_ERROR_LEVEL_WARNING,
		SMIA_ERROR_LEVEL_ERROR
	}

	public static class SmIaTrace
	{
		private static readonly object ms_oLock = new object();

		public static bool IsEnabled(string a_sModule, SmIaErrorLevel a_eLevel)
		{
			string sLevels = Environment.GetEnvironmentVariable("SMIA_TRACE") ?? "ERROR";
			foreach (string sLevel in sLevels.Split(','))
			{
				string sName = sLevel.Trim().ToUpperInvariant();
				if (sName == "ALL" || "SMIA_ERROR_LEVEL_" + sName == a_eLevel.ToString())
				{
					return true;
				}
			}
			return false;
		}

		public static void Write(string a_sModule, string a_sClassMethod, string a_sText, SmIaErrorLevel a_eLevel)
		{
			if (!IsEnabled(a_sModule, a_eLevel))
			{
				return;
			}

			lock (ms_oLock)
			{
				Console.Error.WriteLine("{0:HH:mm:ss.fff} [{1}] {2} {3}: {4}", DateTime.Now,
					a_eLevel.ToString().Substring("SMIA_ERROR_LEVEL_".Length), a_sModule, a_sClassMethod, a_sText);
			}
		}
	}
}
