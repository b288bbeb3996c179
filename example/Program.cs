/*
 * Example host program: fills a small lexicon, shows the trainer modally for the word given on
 * the command line and prints the lexicon once the trainer is closed.
 */
using System;
using System.Collections.Generic;
using TalleRia.InterActive.SpeechAccuracyTrainer.Internal;

namespace TalleRia.InterActive.SpeechAccuracyTrainer.Example
{
	public static class Program
	{
		[STAThread]
		public static void Main(string[] a_aArgs)
		{
			// Under Mono, ShowTrainer's DoEvents on this thread and the trainer thread's new windows
			// meet in libX11's input method code, which crashes now and then; input methods are off.
			Environment.SetEnvironmentVariable("MONO_WINFORMS_XIM_STYLE", "disabled");
			Lexicon oLexicon = new Lexicon();
			oLexicon.m_oWords["hello"] = new string[] { "h @ l oU" };
			oLexicon.m_oWords["help"] = new string[] { "h E l p" };
			oLexicon.m_oWords["world"] = new string[] { "w 3` l d" };
			oLexicon.m_oGrammar.Add("hello");
			oLexicon.m_oGrammar.Add("world");
			oLexicon.m_sSelectedWord = a_aArgs.Length != 0 ? a_aArgs[0] : "";

			SpeechAccuracyTrainerGuiImpl oGui = new SpeechAccuracyTrainerGuiImpl();
			oGui.Initialize(oLexicon, "en-US", "language", "skin");
			oGui.SetDisplayShareButton(true);
			oGui.ShowTrainer(IntPtr.Zero, true, "default playback", "default recording");
			oGui.Deinitialize();

			Console.WriteLine("Lexicon:");
			foreach (KeyValuePair<string, string[]> oWord in oLexicon.m_oWords)
				Console.WriteLine("{0}: {1}{2}", oWord.Key, String.Join(" | ", oWord.Value),
					oLexicon.m_oDisabled.Contains(oWord.Key) ? " (disabled)" : "");
		}
	}
}
