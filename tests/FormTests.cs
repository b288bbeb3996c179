/*
 * The trainer form's jobs, each through the form as SpeechAccuracyTrainerGuiImpl creates and
 * shows it: a second thread finds the shown form, works its controls on the trainer thread
 * and closes it.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using TalleRia.InterActive.SpeechAccuracyTrainer.Internal;

namespace TalleRia.InterActive.SpeechAccuracyTrainer.Tests
{
	/// <summary>
	/// Each test builds a lexicon, shows the real trainer through SpeechAccuracyTrainerGuiImpl and
	/// drives the form from a second thread; results travel back through the two static fields, so
	/// the tests must run one at a time.
	/// </summary>
	public static class FormTests
	{
		/// <summary>
		/// Written on the user thread and, in every caller here, read through Outcome only after
		/// that thread has been joined.
		/// </summary>
		private static Exception s_oError;
		private static string s_sOutcome;

		/// <summary>
		/// Shows the trainer for the host's selected word, runs a_oUse on the shown form and
		/// closes it; returns the form's last outcome text.
		/// </summary>
		private static string Show(TestHost a_oHost, Action<Form> a_oUse)
		{
			SpeechAccuracyTrainerGuiImpl oGui = new SpeechAccuracyTrainerGuiImpl();
			oGui.Initialize(a_oHost, "de-DE", "lang", "skin");
			oGui.SetDisplayShareButton(true);
			// The user thread starts before ShowTrainer because ShowTrainer blocks until the form
			// closes, and that thread is what closes it.
			Thread oUser = Use(a_oUse);
			oGui.ShowTrainer(IntPtr.Zero, true, "playback", "recording");
			// Joining first ensures the thread has finished and written the static fields before
			// Outcome reads them.
			oUser.Join();
			oGui.Deinitialize();
			return Outcome();
		}

		/// <summary>
		/// Starts a thread that waits for the shown trainer form, runs a_oUse on it on the
		/// trainer thread and closes it; Outcome tells how that went once the thread has ended.
		/// </summary>
		internal static Thread Use(Action<Form> a_oUse)
		{
			// Reset so an earlier test's error or outcome cannot leak into this one.
			s_oError = null;
			s_sOutcome = null;
			Thread oUser = new Thread(delegate()
			{
				Form oForm = null;
				// Polls every 50 ms; the Visible check skips a trainer form that is not on screen
				// yet.
				while (oForm == null)
				{
					Thread.Sleep(50);
					foreach (Form oOpen in Application.OpenForms)
						if (oOpen is IaSpeechAccuracyTrainerGuiForm && oOpen.Visible)
							oForm = oOpen;
				}
				// Invoke runs the delegate on the thread that owns the form and blocks this thread
				// until it returns, since controls may be touched only on their own thread.
				oForm.Invoke(new MethodInvoker(delegate
				{
					try
					{
						a_oUse(oForm);
						// Read after a_oUse, so it holds the text of the last job the test ran.
						s_sOutcome = Get<Label>(oForm, "m_oOutcomeLabel").Text;
					}
					catch (Exception e)
					{
						// Caught here because an unhandled exception on another thread would end
						// the process; Outcome rethrows it on the test's thread.
						s_oError = e;
					}
					// Closing even after a failure lets ShowTrainer return, so the test does not
					// hang.
					oForm.Close();
				}));
			});
			oUser.Start();
			return oUser;
		}

		/// <summary>
		/// Throws what a_oUse threw, else returns the form's last outcome text.
		/// </summary>
		internal static string Outcome()
		{
			if (s_oError != null)
				throw s_oError;
			return s_sOutcome;
		}

		internal static T Get<T>(Form a_oForm, string a_sName) where T : Control
		{
			// Passing true searches nested controls too; a missing name leaves the array empty and
			// the index throws.
			return (T)a_oForm.Controls.Find(a_sName, true)[0];
		}

		internal static void Click(Form a_oForm, string a_sName)
		{
			Button oButton = Get<Button>(a_oForm, a_sName);
			// Checked first because PerformClick does nothing on a disabled button, and the test
			// would otherwise carry on as if the job had run.
			Program.Check(oButton.Enabled, a_sName + " enabled");
			oButton.PerformClick();
		}

		private static TestHost Host(string a_sSelectedWord, params string[] a_aWords)
		{
			TestHost oHost = new TestHost();
			oHost.m_sSelectedWord = a_sSelectedWord;
			foreach (string sWord in a_aWords)
				oHost.m_oWords[sWord] = new string[] { sWord + " t" };
			return oHost;
		}

		public static void TestShowsTheSelectedWordAndPickingASimilarWordReplacesIt()
		{
			// With hello, help and world stored, "hello" has exactly one similar word, help;
			// picking it is neither add nor train, so m_sFinished stays null.
			TestHost oHost = Host("hello", "hello", "help", "world");
			Show(oHost, delegate(Form oForm)
			{
				Program.Check(oForm.Text == "Speech Accuracy Trainer - tester (general)", oForm.Text);
				Program.Check(oForm.BackgroundImage is System.Drawing.Bitmap, "background image");
				Program.Check(Get<Label>(oForm, "m_oFormatStringsLabel").Text == "dd.MM.yyyy", "formats");
				Program.Check(Get<Label>(oForm, "m_oWordStateLabel").Text == "in grammar, enabled", "state");
				Program.Check((string)Get<ListBox>(oForm, "m_oTranscriptionsListBox").Items[0] == "hello t", "transcriptions");
				ListBox oSimilar = Get<ListBox>(oForm, "m_oSimilarWordsListBox");
				Program.Check(oSimilar.Items.Count == 1, "similar words");
				oSimilar.SelectedIndex = 0;
				Program.Check(Get<TextBox>(oForm, "m_oWordTextBox").Text == "help", "picked word");
				Program.Check((string)Get<ListBox>(oForm, "m_oTranscriptionsListBox").Items[0] == "help t", "picked transcriptions");
			});
			Program.Check(oHost.m_sFinished == null, "finished with " + oHost.m_sFinished);
		}

		public static void TestAddTakesOneTranscriptionALine()
		{
			// No words are stored, so hello is new: Add is enabled and Train is not.
			TestHost oHost = Host("hello");
			string sOutcome = Show(oHost, delegate(Form oForm)
			{
				Program.Check(!Get<Button>(oForm, "m_oTrainButton").Enabled, "train enabled for a new word");
				// Three lines, one empty and one padded with blanks, must arrive as exactly two
				// transcriptions.
				Get<TextBox>(oForm, "m_oTranscriptionTextBox").Text = "h e l o\r\n\r\n h a l o ";
				Click(oForm, "m_oAddButton");
				Program.Check(!Get<Button>(oForm, "m_oAddButton").Enabled, "add enabled after adding");
			});
			Program.Check(sOutcome == "Add 'hello': done", sOutcome);
			Program.Check(String.Join("|", oHost.m_oWords["hello"]) == "h e l o|h a l o", String.Join("|", oHost.m_oWords["hello"]));
			Program.Check(oHost.m_sFinished == "hello", "finished with " + oHost.m_sFinished);
		}

		public static void TestTrain()
		{
			TestHost oHost = Host("hello", "hello");
			string sOutcome = Show(oHost, delegate(Form oForm)
			{
				Get<TextBox>(oForm, "m_oTranscriptionTextBox").Text = "h e l o";
				Click(oForm, "m_oTrainButton");
			});
			Program.Check(sOutcome == "Train 'hello': done", sOutcome);
			Program.Check(oHost.m_oCalls.Contains("TrainWord hello h e l o"), "TrainWord");
			Program.Check(oHost.m_sFinished == "hello", "finished with " + oHost.m_sFinished);
		}

		public static void TestAddAndTrainBySoundHandTheWavPathOn()
		{
			// World is not stored, so train by sound starts disabled and is enabled only by the
			// refresh after the add by sound.
			TestHost oHost = Host("world");
			string sOutcome = Show(oHost, delegate(Form oForm)
			{
				Program.Check(!Get<Button>(oForm, "m_oTrainBySoundButton").Enabled, "train by sound enabled for a new word");
				Get<TextBox>(oForm, "m_oSoundFileTextBox").Text = "/tmp/world.wav";
				Click(oForm, "m_oAddBySoundButton");
				Click(oForm, "m_oTrainBySoundButton");
			});
			// The outcome label shows the last job, the train by sound.
			Program.Check(sOutcome == "Train by sound 'world': done", sOutcome);
			Program.Check(oHost.m_oCalls.Contains("AddWordBySound world /tmp/world.wav")
				&& oHost.m_oCalls.Contains("TrainWordBySound world /tmp/world.wav"), String.Join(";", oHost.m_oCalls.ToArray()));
			Program.Check(oHost.m_sFinished == "world", "finished with " + oHost.m_sFinished);
		}

		public static void TestResetIsNoResult()
		{
			TestHost oHost = Host("hello", "hello");
			// Reset empties the transcriptions but is no result, so m_sFinished stays null.
			string sOutcome = Show(oHost, delegate(Form oForm) { Click(oForm, "m_oResetButton"); });
			Program.Check(sOutcome == "Reset 'hello': done", sOutcome);
			Program.Check(oHost.m_oWords["hello"].Length == 0, "transcriptions left");
			Program.Check(oHost.m_sFinished == null, "finished with " + oHost.m_sFinished);
		}

		public static void TestDisableBecomesEnable()
		{
			TestHost oHost = Host("hello", "hello");
			string sOutcome = Show(oHost, delegate(Form oForm)
			{
				// The first click disables, and its refresh turns the caption to Enable; the
				// second click enables again, leaving the set empty.
				Click(oForm, "m_oDisableButton");
				Program.Check(oHost.m_oDisabled.Contains("hello"), "disabled");
				Program.Check(Get<Button>(oForm, "m_oDisableButton").Text == "Enable", "button text");
				Program.Check(Get<Label>(oForm, "m_oWordStateLabel").Text == "in grammar, disabled", "state");
				Click(oForm, "m_oDisableButton");
			});
			Program.Check(sOutcome == "Enable 'hello': done", sOutcome);
			Program.Check(oHost.m_oDisabled.Count == 0, "still disabled");
		}

		public static void TestLexiconManagerGetsTheFormsHandleAndIsHiddenWhenCalledFromIt()
		{
			TestHost oHost = Host("hello");
			Show(oHost, delegate(Form oForm) { Click(oForm, "m_oPLMButton"); });
			// The first True is for the non-zero form handle, the last is the share flag from
			// SetDisplayShareButton(true).
			Program.Check(oHost.m_oCalls.Contains("ShowPLM True de-DE lang skin True"), String.Join(";", oHost.m_oCalls.ToArray()));

			// The same host, now reporting that it was called from the manager, must get the
			// button hidden.
			oHost.m_bCalledFromPLM = true;
			Show(oHost, delegate(Form oForm) { Program.Check(!Get<Button>(oForm, "m_oPLMButton").Visible, "PLM button shown"); });
		}

		public static void TestEmptyWordLeavesTheButtonsDisabled()
		{
			// The selected word is empty although hello is stored, and every job button must stay
			// disabled.
			TestHost oHost = Host("", "hello");
			Show(oHost, delegate(Form oForm)
			{
				foreach (string sName in new string[] { "m_oAddButton", "m_oTrainButton", "m_oAddBySoundButton",
					"m_oTrainBySoundButton", "m_oResetButton", "m_oDisableButton" })
					Program.Check(!Get<Button>(oForm, sName).Enabled, sName + " enabled");
			});
		}

		public static void TestFailedAddShowsTheErrorAndIsNoResult()
		{
			TestHost oHost = Host("hello");
			string sOutcome = Show(oHost, delegate(Form oForm)
			{
				oHost.m_bFail = true;
				Click(oForm, "m_oAddButton");
				oHost.m_bFail = false;
			});
			// The failure shows the error's name and leaves the form without a result, so
			// m_sFinished stays null.
			Program.Check(sOutcome == "Add 'hello' failed: SPATERROR_ADDWORDFAILED", sOutcome);
			Program.Check(oHost.m_sFinished == null, "finished with " + oHost.m_sFinished);
		}

		public static void TestShowTrainerThrowsBeforeInitializeWhenNotModalAndWhenTheHostFails()
		{
			SpeechAccuracyTrainerGuiImpl oGui = new SpeechAccuracyTrainerGuiImpl();
			string sError = null;
			try
			{
				// Called before Initialize, ShowTrainer is expected to throw with the message
				// checked below.
				oGui.ShowTrainer(IntPtr.Zero, true, "playback", "recording");
			}
			catch (Exception e)
			{
				sError = e.Message;
			}
			Program.Check(sError == "Not properly initialized", "before Initialize: " + sError);

			oGui.Initialize(new TestHost(), "de-DE", "lang", "skin");
			sError = null;
			try
			{
				// With false as second argument a NotSupportedException is expected; Deinitialize
				// sits in finally so the GUI is released whatever is thrown.
				oGui.ShowTrainer(IntPtr.Zero, false, "playback", "recording");
			}
			catch (NotSupportedException e)
			{
				sError = e.Message;
			}
			finally
			{
				oGui.Deinitialize();
			}
			Program.Check(sError == "Not implemented", "not modal: " + sError);

			TestHost oHost = Host("hello");
			sError = null;
			try
			{
				// Here m_bFail is set from inside the shown form, and the exception is expected to
				// leave Show with "Show form failed".
				Show(oHost, delegate(Form oForm) { oHost.m_bFail = true; });
			}
			catch (Exception e)
			{
				sError = e.Message;
			}
			Program.Check(sError == "Show form failed", "host failed: " + sError);
		}
	}
}
