/*
 * The trainer dialog. SpeechAccuracyTrainerGuiImpl creates it on the trainer thread and shows it
 * there with ShowTrainer. For the word typed, the form shows what the lexicon knows of it and
 * offers the lexicon jobs; each job goes through SpatWrapper. ShowTrainer returns the word last
 * added or trained successfully, or null.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Threading;
using TalleRia.InterActive.Internal;
using TalleRia.InterActive.SpeechAccuracyTrainer.Internal.Properties;

namespace TalleRia.InterActive.SpeechAccuracyTrainer.Internal
{
	/// <summary>
	/// The form keeps no lexicon data of its own: everything it shows is read back through m_oSpat
	/// by RefreshWord after each change, and only m_sResult carries the outcome of a showing back
	/// to ShowTrainer.
	/// </summary>
	public class IaSpeechAccuracyTrainerGuiForm : Form
	{
		/// <summary>
		/// Dispatcher of the thread that called Initialize; set by SpeechAccuracyTrainerGuiImpl.
		/// </summary>
		public Dispatcher m_oMainThreadDispatcher;

		private SpatWrapper m_oSpat;
		private string m_sCulture;
		private string m_sLanguagePath;
		private string m_sSkinPath;
		private bool m_bDisplayShare;
		/// <summary>
		/// Word last added or trained successfully during the current showing.
		/// </summary>
		private string m_sResult;
		/// <summary>
		/// Set while RefreshWord fills the similar words, whose list then selects a word by itself.
		/// </summary>
		private bool m_bRefreshing;

		private TextBox m_oWordTextBox;
		private ListBox m_oTranscriptionsListBox;
		private ListBox m_oSimilarWordsListBox;
		private Label m_oFormatStringsLabel;
		private Label m_oWordStateLabel;
		private TextBox m_oTranscriptionTextBox;
		private TextBox m_oSoundFileTextBox;
		private Button m_oAddButton;
		private Button m_oTrainButton;
		private Button m_oBrowseButton;
		private Button m_oAddBySoundButton;
		private Button m_oTrainBySoundButton;
		private Button m_oResetButton;
		private Button m_oDisableButton;
		private Button m_oPLMButton;
		private Label m_oOutcomeLabel;

		public IaSpeechAccuracyTrainerGuiForm(ISpeechAccuracyTrainer a_oSAT, string a_sCulture, string a_sLanguagePath, string a_sSkinPath)
		{
			using (new SpatLog("IaSpeechAccuracyTrainerGuiForm", "IaSpeechAccuracyTrainerGuiForm", a_sCulture + ", " + a_sLanguagePath + ", " + a_sSkinPath))
			{
				// All queries and jobs of the form go through this wrapper; ShowTrainer reads
				// user, context and selected word through its SATInternal.
				m_oSpat = new SpatWrapper(a_oSAT);
				m_sCulture = a_sCulture;
				m_sLanguagePath = a_sLanguagePath;
				m_sSkinPath = a_sSkinPath;

				// Controls are placed by hand at fixed pixel positions in a 560 by 470 client
				// area; the helpers below add each one to Controls and give most a Name, which
				// Controls.Find looks up.
				Text = "Speech Accuracy Trainer";
				FormBorderStyle = FormBorderStyle.FixedDialog;
				MaximizeBox = false;
				MinimizeBox = false;
				StartPosition = FormStartPosition.CenterParent;
				ClientSize = new Size(560, 470);
				BackgroundImage = Resources.background;
				Icon = Icon.FromHandle(Resources.nuanceImage.GetHicon());

				// Both strips are docked across the full width; their 12-pixel height comes from
				// AddPicture.
				AddPicture(Resources.nuanceTop, 0, 560, DockStyle.Top);
				AddPicture(Resources.nuanceBottom, 0, 560, DockStyle.Bottom);

				AddLabel("Word:", 10, 20);
				m_oWordTextBox = AddControl<TextBox>("m_oWordTextBox", 120, 18, 200, 20);
				// Any change of the word text, typed or set in code, refreshes the whole form, so
				// lists, state label and buttons always describe the text now in the box.
				m_oWordTextBox.TextChanged += delegate { RefreshWord(); };
				m_oWordStateLabel = AddLabel("", 330, 20);
				m_oWordStateLabel.Name = "m_oWordStateLabel";
				m_oWordStateLabel.Width = 220;

				AddLabel("Transcriptions:", 10, 50);
				m_oTranscriptionsListBox = AddControl<ListBox>("m_oTranscriptionsListBox", 120, 48, 200, 80);
				AddLabel("Similar words:", 330, 50);
				m_oSimilarWordsListBox = AddControl<ListBox>("m_oSimilarWordsListBox", 430, 48, 120, 80);
				m_oSimilarWordsListBox.SelectedIndexChanged += delegate
				{
					// Without the flag, refilling the list would copy its first entry into the
					// word box, and that TextChanged would refresh again for a word the user never
					// picked.
					if (!m_bRefreshing && m_oSimilarWordsListBox.SelectedItem != null)
					{
						// Only the text is set here; the TextChanged handler then does the
						// refresh.
						m_oWordTextBox.Text = (string)m_oSimilarWordsListBox.SelectedItem;
					}
				};

				AddLabel("Formats:", 10, 140);
				m_oFormatStringsLabel = AddLabel("", 120, 140);
				m_oFormatStringsLabel.Name = "m_oFormatStringsLabel";

				AddLabel("New transcriptions:", 10, 170);
				m_oTranscriptionTextBox = AddControl<TextBox>("m_oTranscriptionTextBox", 120, 168, 300, 60);
				// Multiline lets the user type several transcriptions, which
				// GetTypedTranscriptions splits by line.
				m_oTranscriptionTextBox.Multiline = true;
				m_oAddButton = AddButton("m_oAddButton", "Add", 430, 168, OnAdd);
				m_oTrainButton = AddButton("m_oTrainButton", "Train", 430, 200, OnTrain);

				AddLabel("Sound file (WAV):", 10, 245);
				m_oSoundFileTextBox = AddControl<TextBox>("m_oSoundFileTextBox", 120, 243, 270, 20);
				m_oBrowseButton = AddButton("m_oBrowseButton", "...", 395, 243, OnBrowse);
				m_oBrowseButton.Width = 25;
				m_oAddBySoundButton = AddButton("m_oAddBySoundButton", "Add by sound", 430, 243, OnAddBySound);
				m_oTrainBySoundButton = AddButton("m_oTrainBySoundButton", "Train by sound", 430, 275, OnTrainBySound);

				m_oResetButton = AddButton("m_oResetButton", "Reset", 10, 320, OnReset);
				m_oDisableButton = AddButton("m_oDisableButton", "Disable", 130, 320, OnDisable);
				m_oPLMButton = AddButton("m_oPLMButton", "Lexicon manager", 250, 320, OnPLM);
				// Closing ends the modal ShowDialog, after which ShowTrainer returns m_sResult.
				AddButton("m_oCloseButton", "Close", 430, 320, delegate { Close(); });

				m_oOutcomeLabel = AddLabel("", 10, 360);
				m_oOutcomeLabel.Name = "m_oOutcomeLabel";
				m_oOutcomeLabel.Width = 540;

				// AddPicture always places a picture at top 0, so this undocked logo needs its Top
				// set afterwards.
				PictureBox oLogo = AddPicture(Resources.SM7_Horizontal, 390, 160, DockStyle.None);
				oLogo.Top = 385;
			}
		}

		/// <summary>
		/// Only stored here; OnPLM hands it to the lexicon manager as its last argument.
		/// </summary>
		public bool DisplayShare
		{
			get { return m_bDisplayShare; }
			set { m_bDisplayShare = value; }
		}

		/// <summary>
		/// Shows the form modally over the owner window, or with no owner when the handle is zero,
		/// and returns the word last added or trained successfully, or null.
		/// </summary>
		public string ShowTrainer(IntPtr a_ownerWndHandle, bool a_bTopMost, string a_sPlaybackDevSettings, string a_sRecordingDevSettings)
		{
			using (new SpatLog("IaSpeechAccuracyTrainerGuiForm", "ShowTrainer", "Playback device settings: " + a_sPlaybackDevSettings +
				" Recording device settings: " + a_sRecordingDevSettings))
			{
				// Cleared so that a job from an earlier showing of this form is not returned
				// again.
				m_sResult = null;
				TopMost = a_bTopMost;
				// User and context are read anew on each showing, giving for example "Speech
				// Accuracy Trainer - tester (general)".
				Text = String.Format("Speech Accuracy Trainer - {0} ({1})", m_oSpat.SATInternal.GetUser(), m_oSpat.SATInternal.GetConText());
				m_oFormatStringsLabel.Text = String.Join("; ", m_oSpat.GetFormatStrings().ToArray());
				// The lexicon manager button is hidden whenever the lexicon reports that the
				// trainer was opened from it.
				m_oPLMButton.Visible = !m_oSpat.IsCalledFromPLM();
				// Setting a different word refreshes through TextChanged; the same word is refreshed here.
				string sSelectedWord = m_oSpat.SATInternal.GetSelectedWord();
				if (m_oWordTextBox.Text == sSelectedWord)
				{
					RefreshWord();
				}
				m_oWordTextBox.Text = sSelectedWord;

				if (a_ownerWndHandle == IntPtr.Zero)
				{
					ShowDialog();
				}
				else
				{
					// NativeWindow wraps the foreign handle as an IWin32Window so ShowDialog can
					// use it as owner; ReleaseHandle in finally detaches the wrapper even when
					// ShowDialog throws, leaving the owner window itself alone.
					NativeWindow oOwner = new NativeWindow();
					oOwner.AssignHandle(a_ownerWndHandle);
					try
					{
						ShowDialog(oOwner);
					}
					finally
					{
						oOwner.ReleaseHandle();
					}
				}

				// Null when no add or train succeeded, including when every job failed or only
				// reset, enable or disable ran.
				return m_sResult;
			}
		}

		/// <summary>
		/// Shows what the lexicon knows of the word in the word field and enables the buttons
		/// that the lexicon allows for it; an empty word leaves them all disabled.
		/// </summary>
		private void RefreshWord()
		{
			using (new SpatLog("IaSpeechAccuracyTrainerGuiForm", "RefreshWord", m_oWordTextBox.Text))
			{
				// The untrimmed text goes to every query, while ShowOutcome reports and stores the
				// trimmed word.
				string sWord = m_oWordTextBox.Text;
				// Read once and used both for the state label and for the caption and enabling of
				// the disable button.
				bool bIsDisabled = m_oSpat.IsWordDisabled(sWord);

				m_oTranscriptionsListBox.DataSource = m_oSpat.GetTranscriptions(sWord, false);
				m_bRefreshing = true;
				m_oSimilarWordsListBox.DataSource = m_oSpat.GetSimilarWords(sWord);
				// With nothing selected after the fill, the user's first click on any entry, the
				// first one included, raises SelectedIndexChanged.
				m_oSimilarWordsListBox.SelectedIndex = -1;
				m_bRefreshing = false;
				m_oWordStateLabel.Text = String.Format("{0}, {1}",
					m_oSpat.IsWordInGrammar(sWord) ? "in grammar" : "not in grammar",
					bIsDisabled ? "disabled" : "enabled");

				// Add and add by sound share one permission; each of the other buttons asks the
				// lexicon separately.
				m_oAddButton.Enabled = m_oSpat.CanAddWord(sWord);
				m_oTrainButton.Enabled = m_oSpat.CanTrainWord(sWord);
				m_oAddBySoundButton.Enabled = m_oAddButton.Enabled;
				m_oTrainBySoundButton.Enabled = m_oSpat.CanTrainWordBySound(sWord);
				m_oResetButton.Enabled = m_oSpat.CanResetTranscriptions(sWord);
				m_oDisableButton.Text = bIsDisabled ? "Enable" : "Disable";
				// An enabled word can be disabled only if the lexicon allows it, whereas a
				// disabled word can always be enabled again from this button.
				m_oDisableButton.Enabled = bIsDisabled || m_oSpat.CanDisableWord(sWord);
			}
		}

		/// <summary>
		/// Shows the outcome of a job and refreshes the word; a successful add or train makes the
		/// word the form's result.
		/// </summary>
		private void ShowOutcome(string a_sJob, SpatErrors a_eResult, bool a_bIsResult)
		{
			// The trimmed text is what the outcome shows and what becomes the result, although the
			// job itself received the untrimmed text.
			string sWord = m_oWordTextBox.Text.Trim();
			if (a_eResult == SpatErrors.SPATERROR_NOERROR)
			{
				m_oOutcomeLabel.ForeColor = Color.Black;
				m_oOutcomeLabel.Text = String.Format("{0} '{1}': done", a_sJob, sWord);
				if (a_bIsResult)
				{
					// Only the last success counts: a later successful add or train replaces it,
					// and a later failure leaves it unchanged.
					m_sResult = sWord;
				}
			}
			else
			{
				m_oOutcomeLabel.ForeColor = Color.Red;
				m_oOutcomeLabel.Text = String.Format("{0} '{1}' failed: {2}", a_sJob, sWord, a_eResult);
			}
			// Refreshing after every outcome, failed or not, brings lists and buttons up to what
			// the lexicon now reports; after a successful add, for instance, CanAddWord turns
			// false and Add is disabled.
			RefreshWord();
		}

		/// <summary>
		/// One transcription per non-empty line of the transcription field.
		/// </summary>
		private List<string> GetTypedTranscriptions()
		{
			List<string> oTranscriptions = new List<string>();
			foreach (string sLine in m_oTranscriptionTextBox.Lines)
			{
				// Blank lines are dropped and the others trimmed, so "h e l o", an empty line and
				// " h a l o " give two transcriptions.
				if (sLine.Trim().Length != 0)
				{
					oTranscriptions.Add(sLine.Trim());
				}
			}
			return oTranscriptions;
		}

		private void OnAdd(object sender, EventArgs e)
		{
			ShowOutcome("Add", m_oSpat.AddWord(m_oWordTextBox.Text, GetTypedTranscriptions()), true);
		}

		private void OnTrain(object sender, EventArgs e)
		{
			ShowOutcome("Train", m_oSpat.TrainWord(m_oWordTextBox.Text, GetTypedTranscriptions()), true);
		}

		private void OnAddBySound(object sender, EventArgs e)
		{
			ShowOutcome("Add by sound", m_oSpat.AddWordBySound(m_oWordTextBox.Text, m_oSoundFileTextBox.Text), true);
		}

		private void OnTrainBySound(object sender, EventArgs e)
		{
			ShowOutcome("Train by sound", m_oSpat.TrainWordBySound(m_oWordTextBox.Text, m_oSoundFileTextBox.Text), true);
		}

		private void OnReset(object sender, EventArgs e)
		{
			// Reset, enable and disable pass false, so they show their outcome without becoming
			// the form's result.
			ShowOutcome("Reset", m_oSpat.ResetTranscriptions(m_oWordTextBox.Text), false);
		}

		private void OnDisable(object sender, EventArgs e)
		{
			// The lexicon is asked again at click time instead of relying on the button's caption,
			// so the job matches the current state.
			if (m_oSpat.IsWordDisabled(m_oWordTextBox.Text))
			{
				ShowOutcome("Enable", m_oSpat.EnableWord(m_oWordTextBox.Text), false);
			}
			else
			{
				ShowOutcome("Disable", m_oSpat.DisableWord(m_oWordTextBox.Text), false);
			}
		}

		private void OnPLM(object sender, EventArgs e)
		{
			// Culture, paths and share flag are those given at construction and through
			// DisplayShare; the form's own handle is passed as the window for the manager.
			bool bShown = m_oSpat.ShowPLM(Handle, m_sCulture, m_sLanguagePath, m_sSkinPath, m_bDisplayShare);
			m_oOutcomeLabel.ForeColor = bShown ? Color.Black : Color.Red;
			m_oOutcomeLabel.Text = bShown ? "Lexicon manager closed" : "Lexicon manager failed";
			// The manager may have changed the lexicon, so the form reads the word's state again.
			RefreshWord();
		}

		private void OnBrowse(object sender, EventArgs e)
		{
			using (OpenFileDialog oDialog = new OpenFileDialog())
			{
				oDialog.Filter = "WAV files (*.wav)|*.wav";
				if (oDialog.ShowDialog(this) == DialogResult.OK)
				{
					m_oSoundFileTextBox.Text = oDialog.FileName;
				}
			}
		}

		private Label AddLabel(string a_sText, int a_iX, int a_iY)
		{
			Label oLabel = new Label();
			oLabel.Text = a_sText;
			oLabel.BackColor = Color.Transparent;
			// Every label gets the same 110 by 20 box, so longer texts need a wider Width set
			// afterwards, as for the state and outcome labels.
			oLabel.SetBounds(a_iX, a_iY, 110, 20);
			Controls.Add(oLabel);
			return oLabel;
		}

		/// <summary>
		/// The new() constraint lets one helper create any control type that has a parameterless
		/// constructor.
		/// </summary>
		private T AddControl<T>(string a_sName, int a_iX, int a_iY, int a_iWidth, int a_iHeight) where T : Control, new()
		{
			T oControl = new T();
			oControl.Name = a_sName;
			oControl.SetBounds(a_iX, a_iY, a_iWidth, a_iHeight);
			Controls.Add(oControl);
			return oControl;
		}

		private Button AddButton(string a_sName, string a_sText, int a_iX, int a_iY, EventHandler a_oClick)
		{
			Button oButton = AddControl<Button>(a_sName, a_iX, a_iY, 115, 25);
			oButton.Text = a_sText;
			oButton.Click += a_oClick;
			return oButton;
		}

		private PictureBox AddPicture(Image a_oImage, int a_iX, int a_iWidth, DockStyle a_eDock)
		{
			PictureBox oPicture = new PictureBox();
			oPicture.Image = a_oImage;
			oPicture.SizeMode = PictureBoxSizeMode.StretchImage;
			// Every picture starts at top 0 with height 12; a docked one takes its place from
			// Dock, an undocked one needs Top set by the caller.
			oPicture.SetBounds(a_iX, 0, a_iWidth, 12);
			oPicture.Dock = a_eDock;
			Controls.Add(oPicture);
			return oPicture;
		}
	}
}
