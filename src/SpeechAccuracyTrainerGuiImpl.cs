/*
 * Hosts the trainer window on a background STA thread that runs its own WPF dispatcher loop,
 * separate from the caller's thread. Initialize stores the lexicon callback and skin settings,
 * starts that thread, and waits for its dispatcher. It then creates the form on that thread
 * synchronously. ShowTrainer posts ShowTrainerForm to the trainer thread and pumps the caller's
 * message queue until the posted call completes; after each showing the callback gets the result
 * and a fresh form replaces the old one. Deinitialize shuts the dispatcher down, which lets the
 * thread end.
 */
using System;
using System.Threading;
using System.Windows.Threading;
using TalleRia.InterActive.Internal;

namespace TalleRia.InterActive.SpeechAccuracyTrainer.Internal
{
	/// <summary>
	/// Lexicon operations the trainer calls back into. AddWord and TrainWord take the transcription
	/// array by ref, so an implementation may hand back a different array; SpatWrapper does not
	/// read it back.
	/// </summary>
	public interface ISpeechAccuracyTrainer
	{
		void AddWord(string a_grapheme, ref string[] a_phoneticTranscriptions, bool a_bUserSpecific);
		void TrainWord(string a_grapheme, ref string[] a_phoneticTranscriptions, bool a_bUserSpecific);
		void AddWordBySound(string a_grapheme, string a_audioPath, bool a_bUserSpecific);
		void TrainWordBySound(string a_grapheme, string a_audioPath, bool a_bUserSpecific);
		void ResetTranscriptions(string a_grapheme, bool a_bSharedLexicon);
		void EnableWord(string a_word, bool a_enable, bool a_bSharedLexicon);
		
		bool CanResetTranscriptions(string a_grapheme, bool a_bUserSpecific);
		
		bool CanAddWord(string a_grapheme, bool a_bUserSpecific);
		bool CanTrainWordBySound(string a_grapheme, bool a_bUserSpecific);
		bool CanDisableWord(string a_grapheme, bool a_bUserSpecific);
		bool CanTrainWord (string a_grapheme, bool a_bUserSpecific);
		
		bool IsGraphemeTranscribable(string a_grapheme, bool a_strictMode);
		
		bool IsWordDisabled(string a_word, bool a_bUserSpecific);
		bool IsWordInGrammar(string a_word);

		string[] GetPhoneticTranscriptions(string a_grapheme, bool a_strictMode);
		string[] GetSimilarWords(string a_grapheme);
		string[] GetFormatStrings();

		string GetSelectedWord();
		string GetUser();
		string GetConText();

		void TrainingFinished(string a_newGrapheme);

		bool IsCalledFromPLM();
		void ShowPLM(IntPtr windowHandle, string culture, string languagePath, string skinPath, bool bDisplay);
	}

	/// <summary>
	/// Implemented by SpeechAccuracyTrainerGuiImpl: Initialize must run before ShowTrainer and the
	/// share-button accessors, and Deinitialize clears what Initialize set up.
	/// </summary>
	public interface ISpeechAccuracyTrainerGui
	{
		bool ShowTrainer(IntPtr ownerWndHandle, bool modal, string sPlaybackDevSettings, string sRecordingDevSettings);
		void Initialize(ISpeechAccuracyTrainer sat, string culture, string languagePath, string skinPath);
		void Deinitialize();
		bool GetDisplayShareButton();
		void SetDisplayShareButton(bool bDisplay);
	}

	/// <summary>
	/// All fields are set by Initialize and cleared by Deinitialize; the form is created and shown
	/// on m_oTrainerThread, while the public methods run on the caller's thread.
	/// </summary>
	public class SpeechAccuracyTrainerGuiImpl : ISpeechAccuracyTrainerGui
	{
		private ISpeechAccuracyTrainer m_oSAT = null;
		/// <summary>
		/// Form living on the trainer thread; ShowTrainerForm replaces this instance after every
		/// showing.
		/// </summary>
		private IaSpeechAccuracyTrainerGuiForm m_oTrainerForm = null;
		private Thread m_oTrainerThread = null;
		private string culture;
		private string languagePath;
		private string skinPath;
		/// <summary>
		/// Passed to the form's ShowTrainer as its topmost flag; ShowTrainer sets it from the modal
		/// flag before posting the call.
		/// </summary>
		private bool isGuiTopMost;
		/// <summary>
		/// Dispatcher of the thread that called Initialize, handed to each new form so the form can
		/// reach that thread.
		/// </summary>
		public Dispatcher m_oUIThreadDispatcher;
		private int m_oUIDispatcherThreadID;

		public SpeechAccuracyTrainerGuiImpl()
		{
		}

		/// <summary>
		/// Returns true once the new thread has a dispatcher that accepts a queued call, and false
		/// after a timeout. Both loops measure from the same oLastTime, so the 5-second limit of
		/// the second loop includes the time already spent in the first.
		/// </summary>
		protected bool StartTrainerThread()
		{
			using (new SpatLog("SpeechAccuracyTrainerGuiImpl", "StartTrainerThread", ""))
			{
				m_oTrainerThread = new Thread(TrainerThread);
				// WPF windows need an STA thread; as a background thread it does not keep the
				// process alive while its dispatcher loop runs.
				m_oTrainerThread.SetApartmentState(ApartmentState.STA);
				m_oTrainerThread.IsBackground = true;
				m_oTrainerThread.Name = "SPATThread";

				// Thread starten
				m_oTrainerThread.Start();

				// Abfragen bis Thread Dispatcherobjekt erzeugt hat
				DateTime oLastTime = DateTime.Now;

				// Ein kleiner Warteschleife 
				Dispatcher oThreadDispatcher = Dispatcher.FromThread(m_oTrainerThread);

				// Dispatcher.FromThread stays null until TrainerThread's Dispatcher.Run has
				// created the thread's dispatcher, so this spins without sleeping and gives up
				// after two whole seconds.
				while (oThreadDispatcher == null)
				{
					oThreadDispatcher = Dispatcher.FromThread(m_oTrainerThread);

					TimeSpan oTimeDiff = DateTime.Now - oLastTime;
					if (oTimeDiff.Seconds >= 2)
					{
						break;
					}
				}

				// Timeout?
				if (oThreadDispatcher == null)
				{
					SpatLog.Trace(
						"SpeechAccuracyTrainerGuiImpl", "StartTrainerThread",
						"FromThred timed out", 
						SmIaErrorLevel.SMIA_ERROR_LEVEL_ERROR);
					return false;
				}

				// Testversuch
				DispatcherOperation oRes;
				// Queues an empty call as a probe; a status of Aborted means the operation will
				// not run, so the probe is repeated until it is accepted or the time runs out.
				do
				{
					oRes = oThreadDispatcher.BeginInvoke(
						new CreateTrainerDelegate(delegate { }));

					if (oRes.Status != DispatcherOperationStatus.Aborted)
					{
						break;
					}

					TimeSpan oTimeDiff = DateTime.Now - oLastTime;
					if (oTimeDiff.Seconds >= 5)
					{
						break;
					}

				} while (true);

				// Timeout?
				if (oRes.Status == DispatcherOperationStatus.Aborted)
				{
					SpatLog.Trace("SpeechAccuracyTrainerGuiImpl", "ShowTrainerForm",
						"Invoke timed out", 
						SmIaErrorLevel.SMIA_ERROR_LEVEL_ERROR);
					return false;
				}

				return true;
			}
		}

		/// <summary>
		/// Must run on the trainer thread so the form belongs to it. On an exception the field
		/// keeps whatever it held before, so a first Initialize sees null and throws.
		/// </summary>
		private void CreateTrainerForm()
		{
			using (new SpatLog("SpeechAccuracyTrainerGuiImpl", "CreateTrainerForm", ""))
			{
				// UI-Klasse holen um darüber die Form zu starten
				try
				{
					m_oTrainerForm = new IaSpeechAccuracyTrainerGuiForm(m_oSAT, culture, languagePath, skinPath);
					m_oTrainerForm.m_oMainThreadDispatcher = m_oUIThreadDispatcher;
				}
				catch (Exception e)
				{
					SpatLog.Trace("SpeechAccuracyTrainerGuiImpl", "CreateTrainerForm", e.ToString(), 
						SmIaErrorLevel.SMIA_ERROR_LEVEL_ERROR);
				}
			}
		}

		/// <summary>
		/// Matches ShowTrainerForm so ShowTrainer can post it with its three arguments through
		/// BeginInvoke.
		/// </summary>
		private delegate bool ShowTrainerDelegate(IntPtr a_ownerWndHandle, 
			string a_sPlaybackDevSettings, string a_sRecordingDevSettings);


		/// <summary>
		/// Parameterless delegate used both for the empty probe call and for CreateTrainerForm.
		/// </summary>
		private delegate void CreateTrainerDelegate();

		/// <summary>
		/// Runs on the trainer thread. The string the form's ShowTrainer returns goes to
		/// TrainingFinished; if showing throws, null goes there and false is returned.
		/// </summary>
		private bool ShowTrainerForm(IntPtr a_ownerWndHandle, string a_sPlaybackDevSettings, string a_sRecordingDevSettings)
		{
			using (new SpatLog("SpeechAccuracyTrainerGuiImpl", "ShowTrainerForm", ""))
			{
				// UI-Klasse holen um darüber die Form zu starten 
				bool bRes = true;
				string sRes = null;

				try
				{
					sRes = m_oTrainerForm.ShowTrainer(a_ownerWndHandle, isGuiTopMost, a_sPlaybackDevSettings, a_sRecordingDevSettings);
				}
				catch (Exception e)
				{
					SpatLog.Trace("SpeechAccuracyTrainerGuiImpl", "ShowTrainerForm", e.ToString(), 
						SmIaErrorLevel.SMIA_ERROR_LEVEL_ERROR);
					sRes = null;
					bRes = false;
				}
				finally
				{
					// In finally so the callback hears the outcome whether the form returned or
					// threw.
					m_oSAT.TrainingFinished(sRes);
				}

				// Replaces the form just shown, so the next ShowTrainer starts from a new instance
				// whenever creation succeeds.
				CreateTrainerForm();

				return bRes;
			}
		}

		/// <summary>
		/// Dispatcher.Run creates this thread's dispatcher, which StartTrainerThread polls for. It
		/// then blocks, processing queued calls, until Deinitialize's InvokeShutdown makes it
		/// return and the thread ends.
		/// </summary>
		protected void TrainerThread()
		{
			using (new SpatLog("SpeechAccuracyTrainerGuiImpl", "TrainerThread", ""))
			{
				// Einfache Endlosschleife
				try
				{
					Dispatcher.Run();
				}
				catch (Exception e)
				{
					SpatLog.Trace("SpeechAccuracyTrainerGuiImpl", "TrainerThread", e.ToString(), 
						SmIaErrorLevel.SMIA_ERROR_LEVEL_ERROR);
				}
			}
		}

		/// <summary>
		/// Throws if the thread's dispatcher never becomes usable or the form cannot be created.
		/// </summary>
		public void Initialize(ISpeechAccuracyTrainer sat, string culture, string languagePath, string skinPath)
		{
			using (new SpatLog("SpeechAccuracyTrainerGuiImpl", "Initialize", ""))
			{
				// m_oSAT bekanntmachen
				m_oSAT = sat;
				this.culture = culture;
				this.languagePath = languagePath;
				this.skinPath = skinPath;

        // Captures the calling thread's dispatcher, creating one if it has none; this must happen
        // before CreateTrainerForm, which hands it to the form.
        m_oUIThreadDispatcher = Dispatcher.CurrentDispatcher;

        // Trainer Thread starten
				if (!StartTrainerThread())
				{
					throw new Exception("Initialization failed - start thread");
				}

				// Invoke blocks until CreateTrainerForm has finished on the trainer thread, so the
				// null check below sees its outcome.
				Dispatcher.FromThread(m_oTrainerThread).Invoke(new CreateTrainerDelegate(CreateTrainerForm));

				if (m_oTrainerForm == null)
				{
					throw new Exception("Initialization failed - create form");
				}
			}
		}

		/// <summary>
		/// InvokeShutdown ends the trainer thread's dispatcher loop and so the thread. Clearing the
		/// fields makes a later ShowTrainer throw "Not properly initialized" until Initialize runs
		/// again.
		/// </summary>
		public void Deinitialize()
		{
			using (new SpatLog("SpeechAccuracyTrainerGuiImpl", "Deinitialize", ""))
			{
				// Trainer Thread und lokale Objekte terminieren
				Dispatcher.FromThread(m_oTrainerThread).InvokeShutdown();

				m_oUIThreadDispatcher = null;
				m_oTrainerThread = null;
				m_oTrainerForm = null;
				
				SpatLog.Trace("SpeechAccuracyTrainerGuiImpl", "Deinitialize", "Shutdown sent to dispatcher.", 
					SmIaErrorLevel.SMIA_ERROR_LEVEL_INFO);
			}
		}

		/// <summary>
		/// Only modal display is handled; a non-modal request throws NotSupportedException. The
		/// method either returns true or throws, never returning false.
		/// </summary>
		public bool ShowTrainer(IntPtr a_pOwnerWndHandle, bool a_bModal, string a_sPlaybackDevSettings, string a_sRecordingDevSettings)
		{
			using (new SpatLog("SpeechAccuracyTrainerGuiImpl", "ShowTrainer", "Playback device settings: " + a_sPlaybackDevSettings + 
				" Recording device settings: " + a_sRecordingDevSettings))
			{
				// Ist der Trainer überhaupt initialisiert?
				if (m_oTrainerThread == null || m_oTrainerForm == null)
				{
					throw new Exception("Not properly initialized");
				}

				// On the only path that continues, a_bModal is true, so the form is shown with
				// isGuiTopMost false.
				isGuiTopMost = !a_bModal;

				// Zeige den Trainer
				if (a_bModal)
				{
					DispatcherOperation oAsyncResult = Dispatcher.FromThread(m_oTrainerThread).BeginInvoke(
						new ShowTrainerDelegate(ShowTrainerForm), a_pOwnerWndHandle, a_sPlaybackDevSettings, a_sRecordingDevSettings);

					// The caller's thread waits here until the trainer thread has finished
					// ShowTrainerForm, the call was aborted or the thread's dispatcher loop has
					// ended. It pumps Windows Forms messages every 10 ms so its own windows keep
					// responding.
					Thread oTrainerThread = m_oTrainerThread;
					while (oAsyncResult.Status != DispatcherOperationStatus.Completed
						&& oAsyncResult.Status != DispatcherOperationStatus.Aborted && oTrainerThread.IsAlive)
					{
						System.Windows.Forms.Application.DoEvents();
						Thread.Sleep(10);
					}

					// The bool returned by ShowTrainerForm; false means showing the form threw.
					// Without a bool the call never finished, which counts as false.
					bool bResult = oAsyncResult.Result is bool && (bool)oAsyncResult.Result;

					if (!bResult)
					{
						throw new Exception("Show form failed");
					}
				}
				else
				{
					throw new NotSupportedException("Not implemented");
				}

				return true;
			}
		}

		/// <summary>
		/// Reads the flag from the current form instance directly on the calling thread.
		/// </summary>
		public bool GetDisplayShareButton()
		{
			return m_oTrainerForm.DisplayShare;
		}

		/// <summary>
		/// Sets the flag on the current form instance only; ShowTrainerForm replaces that instance
		/// after each showing.
		/// </summary>
		public void SetDisplayShareButton(bool bDisplay)
		{
			using (new SpatLog("SpeechAccuracyTrainerGuiImpl", "SetDisplayShareButton", bDisplay.ToString()))
			{
				m_oTrainerForm.DisplayShare = bDisplay;
			}
		}
	}
}
