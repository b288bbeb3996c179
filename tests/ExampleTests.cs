/*
 * The example host's start, as a user runs it: the trainer opens for the word on the command
 * line, a transcription added in the form reaches the lexicon that the example prints.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace TalleRia.InterActive.SpeechAccuracyTrainer.Tests
{
	public static class ExampleTests
	{
		public static void TestExamplePrintsTheWordAddedInTheTrainer()
		{
			Thread oUser = FormTests.Use(delegate(Form oForm)
			{
				FormTests.Get<TextBox>(oForm, "m_oTranscriptionTextBox").Text = "h a l o";
				FormTests.Click(oForm, "m_oAddButton");
			});
			TextWriter oOut = Console.Out;
			StringWriter oPrinted = new StringWriter();
			Console.SetOut(oPrinted);
			try
			{
				Example.Program.Main(new string[] { "hallo" });
			}
			finally
			{
				Console.SetOut(oOut);
			}
			oUser.Join();
			string sOutcome = FormTests.Outcome();
			Program.Check(sOutcome == "Add 'hallo': done", sOutcome);
			string sPrinted = oPrinted.ToString();
			Program.Check(sPrinted.Contains("AddWord hallo h a l o") && sPrinted.Contains("TrainingFinished hallo")
				&& sPrinted.Contains("hallo: h a l o"), sPrinted);
		}
	}
}
