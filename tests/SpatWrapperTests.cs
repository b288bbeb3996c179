/*
 * SpatWrapper's rules as the trainer form relies on them, and SpatLog's tracing through them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TalleRia.InterActive.SpeechAccuracyTrainer.Internal;

namespace TalleRia.InterActive.SpeechAccuracyTrainer.Tests
{
	/// <summary>
	/// Each test builds its own TestHost, so the recorded calls and the failure flag never carry
	/// over between tests, and Program picks these methods up by their Test prefix.
	/// </summary>
	public static class SpatWrapperTests
	{
		public static void TestAddTrainAndResetTrimTheWordEnableDoesNot()
		{
			TestHost oHost = new TestHost();
			SpatWrapper oSpat = new SpatWrapper(oHost);
			List<string> oTranscriptions = new List<string> { "h e l o" };

			Program.Check(oSpat.AddWord(" hello ", oTranscriptions) == SpatErrors.SPATERROR_NOERROR, "add");
			Program.Check(oSpat.TrainWord("hello\t", oTranscriptions) == SpatErrors.SPATERROR_NOERROR, "train");
			Program.Check(oSpat.AddWordBySound(" world", "w.wav") == SpatErrors.SPATERROR_NOERROR, "add by sound");
			Program.Check(oSpat.TrainWordBySound("world ", "w.wav") == SpatErrors.SPATERROR_NOERROR, "train by sound");
			Program.Check(oSpat.ResetTranscriptions(" hello") == SpatErrors.SPATERROR_NOERROR, "reset");
			Program.Check(oSpat.DisableWord(" hello") == SpatErrors.SPATERROR_NOERROR, "disable");
			// The expected log shows that add, train, both by-sound calls and reset reach the host
			// with spaces and tabs trimmed. DisableWord instead arrives as an EnableWord call with
			// False and the untrimmed " hello", hence the two spaces.
			Program.Check(String.Join(";", oHost.m_oCalls.ToArray()) == "AddWord hello h e l o;TrainWord hello h e l o;"
				+ "AddWordBySound world w.wav;TrainWordBySound world w.wav;ResetTranscriptions hello;EnableWord  hello False",
				String.Join(";", oHost.m_oCalls.ToArray()));
		}

		public static void TestHostFailureBecomesItsCodeOrFalse()
		{
			TestHost oHost = new TestHost();
			// With m_bFail set, every host call throws. The checks below expect the wrapper to
			// turn that into a per-method error code, false or an empty list rather than let the
			// exception out; both by-sound methods share SPATERROR_TRAINBYSOUNDFAILED.
			oHost.m_bFail = true;
			SpatWrapper oSpat = new SpatWrapper(oHost);
			List<string> oTranscriptions = new List<string> { "h e l o" };

			Program.Check(oSpat.AddWord("hello", oTranscriptions) == SpatErrors.SPATERROR_ADDWORDFAILED, "add");
			Program.Check(oSpat.TrainWord("hello", oTranscriptions) == SpatErrors.SPATERROR_TRAINWORDFAILED, "train");
			Program.Check(oSpat.AddWordBySound("hello", "h.wav") == SpatErrors.SPATERROR_TRAINBYSOUNDFAILED, "add by sound");
			Program.Check(oSpat.TrainWordBySound("hello", "h.wav") == SpatErrors.SPATERROR_TRAINBYSOUNDFAILED, "train by sound");
			Program.Check(oSpat.ResetTranscriptions("hello") == SpatErrors.SPATERROR_RESETTRANSFAILED, "reset");
			Program.Check(oSpat.DisableWord("hello") == SpatErrors.SPATERROR_DISABLEWORDFAILED, "disable");
			Program.Check(oSpat.EnableWord("hello") == SpatErrors.SPATERROR_ENABLEWORDFAILED, "enable");
			Program.Check(!oSpat.CanAddWord("hello") && !oSpat.CanTrainWord("hello") && !oSpat.CanResetTranscriptions("hello")
				&& !oSpat.CanDisableWord("hello") && !oSpat.CanTrainWordBySound("hello") && !oSpat.IsWordDisabled("hello") && !oSpat.IsWordInGrammar("hello"), "queries");
			Program.Check(oSpat.GetTranscriptions("hello", false).Count == 0 && oSpat.GetSimilarWords("hello").Count == 0
				&& oSpat.GetFormatStrings().Count == 0, "lists");
			// Only the false result under a failing host is checked here, with a zero window
			// handle and empty strings.
			Program.Check(!oSpat.ShowPLM(IntPtr.Zero, "de-DE", "", "", false), "ShowPLM");

			// A wrapper built on a null host must report SPATERROR_SATISNULL instead of throwing.
			Program.Check(new SpatWrapper(null).AddWord("hello", oTranscriptions) == SpatErrors.SPATERROR_SATISNULL, "no host");
		}

		public static void TestEmptyWordAnswersFalseWithoutCallingTheHost()
		{
			TestHost oHost = new TestHost();
			SpatWrapper oSpat = new SpatWrapper(oHost);

			// Both null and empty words are covered; the empty call log below then shows that
			// every answer is decided before any host call.
			Program.Check(!oSpat.CanAddWord("") && !oSpat.CanTrainWord(null) && !oSpat.CanResetTranscriptions("")
				&& !oSpat.CanDisableWord("") && !oSpat.CanTrainWordBySound("") && !oSpat.IsWordDisabled(null) && !oSpat.IsWordInGrammar(""), "answers");
			Program.Check(oHost.m_oCalls.Count == 0, "host called");
		}

		public static void TestSpatLogTracesEnterAndExitOnlyWhenInfoIsOn()
		{
			SpatWrapper oSpat = new SpatWrapper(new TestHost());
			// Console.Error and SMIA_TRACE are process-wide, so the finally restores both even if
			// a call throws, keeping later tests' output and tracing unchanged.
			TextWriter oError = Console.Error;
			StringWriter oInfo = new StringWriter(), oOff = new StringWriter();
			try
			{
				// The test expects the trace level to be read on each call: at INFO one call
				// writes ENTER with its argument and EXIT to standard error, then ERROR with a
				// fresh writer must write nothing.
				Environment.SetEnvironmentVariable("SMIA_TRACE", "INFO");
				Console.SetError(oInfo);
				oSpat.IsWordInGrammar("hello");
				Environment.SetEnvironmentVariable("SMIA_TRACE", "ERROR");
				Console.SetError(oOff);
				oSpat.IsWordInGrammar("hello");
			}
			finally
			{
				Console.SetError(oError);
				Environment.SetEnvironmentVariable("SMIA_TRACE", null);
			}

			Program.Check(oInfo.ToString().Contains("SpeechAccuracyTrainer ENTER SpatWrapper::IsWordInGrammar: hello")
				&& oInfo.ToString().Contains("SpeechAccuracyTrainer EXIT SpatWrapper::IsWordInGrammar"), oInfo.ToString());
			// The captured text is passed as the message so a failure shows exactly what was
			// written.
			Program.Check(oOff.ToString().Length == 0, oOff.ToString());
		}
	}
}
