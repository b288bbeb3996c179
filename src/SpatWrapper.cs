/*
 * Wraps the lexicon callback for the trainer form. Each method traces its call and catches
 * exceptions from the callback, turning them into false, an empty list or a SpatErrors code.
 * Queries return false for a null or empty word before calling anything. List getters and
 * modifying methods return early when the callback is null. Every call that takes a user-specific
 * or shared-lexicon flag passes true. Add, train and reset trim the word first; enable, disable
 * and the queries pass it as given.
 */
using System;
using System.Collections.Generic;
using TalleRia.InterActive.Internal;

namespace TalleRia.InterActive.SpeechAccuracyTrainer.Internal
{
	/// <summary>
	/// Result codes of the modifying SpatWrapper methods; AddWordBySound reports failure with
	/// SPATERROR_TRAINBYSOUNDFAILED, the same code TrainWordBySound uses.
	/// </summary>
	public enum SpatErrors
	{
		SPATERROR_NOERROR,
		SPATERROR_SATISNULL,
		SPATERROR_ADDWORDFAILED,
		SPATERROR_TRAINWORDFAILED,
		SPATERROR_TRAINBYSOUNDFAILED,
		SPATERROR_RESETTRANSFAILED,
		SPATERROR_DISABLEWORDFAILED,
		SPATERROR_ENABLEWORDFAILED
	}

	public class SpatWrapper
	{
		ISpeechAccuracyTrainer sat;

		/// <summary>
		/// Exposes the wrapped callback for callers that need operations this class does not wrap.
		/// </summary>
		public ISpeechAccuracyTrainer SATInternal
		{
			get { return this.sat;  }
		}

		public SpatWrapper (ISpeechAccuracyTrainer sat)
		{
			this.sat = sat;
		}

		/// <summary>
		/// A null or empty word returns false without tracing. A null callback has no guard here,
		/// so the call throws inside the try and also yields false.
		/// </summary>
		public bool CanAddWord(string word)
		{
			bool bCanAdd = false;

			if (String.IsNullOrEmpty(word))
			{ return false; }

			using (new SpatLog("SpatWrapper", "CanAddWord", word))
			{
				try
				{
					bCanAdd = sat.CanAddWord(word, true);
				}
				catch (Exception ex)
				{
					SpatLog.Trace("SpatWrapper", "CanAddWord", ex.ToString(), SmIaErrorLevel.SMIA_ERROR_LEVEL_ERROR);
				}
			}

			return bCanAdd;
		}

		/// <summary>
		/// Same pattern as CanAddWord: false for empty input or for any exception, otherwise the
		/// callback's answer.
		/// </summary>
		public bool CanTrainWord(string word)
		{
			bool bCanTrain = false;

			if (String.IsNullOrEmpty(word))
			{ return false; }

			using (new SpatLog("SpatWrapper", "CanTrainWord", word)) { 
				try {
					bCanTrain = sat.CanTrainWord(word, true);
				} catch (Exception ex) {
					SpatLog.Trace("SpatWrapper", "CanTrainWord", ex.ToString(), SmIaErrorLevel.SMIA_ERROR_LEVEL_ERROR);
				}
			}

			return bCanTrain;
		}

		/// <summary>
		/// Same pattern as CanAddWord, asking whether the word can be trained by sound.
		/// </summary>
		public bool CanTrainWordBySound(string word)
		{
			bool bCanTrain = false;

			if (String.IsNullOrEmpty(word))
			{ return false; }

			using (new SpatLog("SpatWrapper", "CanTrainWordBySound", word))
			{
				try
				{
					bCanTrain = sat.CanTrainWordBySound(word, true);
				}
				catch (Exception ex)
				{
					SpatLog.Trace("SpatWrapper", "CanTrainWordBySound", ex.ToString(), SmIaErrorLevel.SMIA_ERROR_LEVEL_ERROR);
				}
			}

			return bCanTrain;
		}

		/// <summary>
		/// Same pattern as CanAddWord, asking whether the word's transcriptions can be reset.
		/// </summary>
		public bool CanResetTranscriptions (string word)
		{
			bool bCanReset = false;

			if (String.IsNullOrEmpty(word))
			{ return false; }

			using (new SpatLog("SpatWrapper", "CanResetTranscriptions", word))
			{
				try
				{
					bCanReset = sat.CanResetTranscriptions(word, true);
				}
				catch (Exception ex)
				{
					SpatLog.Trace("SpatWrapper", "CanResetTranscriptions", ex.ToString(), 
						SmIaErrorLevel.SMIA_ERROR_LEVEL_ERROR);
				}
			}

			return bCanReset;
		}

		/// <summary>
		/// Returns a new list on each call. It is empty when the callback is null, returns null or
		/// an empty array, or throws. The word is neither checked nor trimmed, and strict is passed
		/// through unchanged.
		/// </summary>
		public List<string> GetTranscriptions (string word, bool strict)
		{
			using (new SpatLog("SpatWrapper", "GetTranscriptions", word))
			{
				List<string> allTranscriptions = new List<string>();

				if (sat == null)
					return allTranscriptions;

				try
				{
					string[] transcriptions = sat.GetPhoneticTranscriptions(word, strict);
					if (transcriptions != null && transcriptions.Length != 0)
						allTranscriptions.AddRange(transcriptions);
				}
				catch (Exception ex)
				{
					SpatLog.Trace("SpatWrapper", "GetPhoneticTranscriptions", ex.ToString(), 
						SmIaErrorLevel.SMIA_ERROR_LEVEL_ERROR);
				}

				return allTranscriptions;
			}
		}

		/// <summary>
		/// Copies the callback's format strings into a new list, which is empty on a null callback,
		/// a null or empty result, or an exception.
		/// </summary>
		public List<string> GetFormatStrings()
		{
			using (new SpatLog("SpatWrapper", "GetFormatStrings"))
			{
				List<string> allFormatStrings = new List<string>();

				if (sat == null)
					return allFormatStrings;

				try
				{
					string[] formatStrings = sat.GetFormatStrings();
					if (formatStrings != null && formatStrings.Length != 0)
						allFormatStrings.AddRange(formatStrings);
				}
				catch (Exception ex)
				{
					SpatLog.Trace("SpatWrapper", "GetFormatStrings", ex.ToString(), 
						SmIaErrorLevel.SMIA_ERROR_LEVEL_ERROR);
				}

				return allFormatStrings;
			}
		}

		/// <summary>
		/// Copies the callback's similar words into a new list with the same empty-list fallbacks
		/// as GetTranscriptions.
		/// </summary>
		public List<string> GetSimilarWords(string word)
		{
			using (new SpatLog("SpatWrapper", "GetSimilarWords", word))
			{
				List<string> allSimilarWords = new List<string>();

				if (sat == null)
					return allSimilarWords;

				try
				{
					string[] similarWords = sat.GetSimilarWords(word);
					if (similarWords != null && similarWords.Length != 0)
						allSimilarWords.AddRange(similarWords);
				}
				catch (Exception ex)
				{
					SpatLog.Trace("SpatWrapper", "GetSimilarWords", ex.ToString(), 
						SmIaErrorLevel.SMIA_ERROR_LEVEL_ERROR);
				}

				return allSimilarWords;
			}
		}

		/// <summary>
		/// Trimming happens before the try, so a null word throws instead of returning a code. A
		/// failure from the callback is reported as SPATERROR_TRAINBYSOUNDFAILED.
		/// </summary>
		public SpatErrors AddWordBySound(string word, string sAudioPath)
		{
			if (sat == null)
				return SpatErrors.SPATERROR_SATISNULL;

			using (new SpatLog("SpatWrapper", "AddWordBySound", word + ", " + sAudioPath))
			{
				string grapheme = GetTrimmedGrapheme(word);
				try
				{

					sat.AddWordBySound(grapheme, sAudioPath, true);
				}
				catch (Exception ex)
				{
					SpatLog.Trace("SpatWrapper", "AddWordBySound", ex.ToString(), 
						SmIaErrorLevel.SMIA_ERROR_LEVEL_ERROR);
					return SpatErrors.SPATERROR_TRAINBYSOUNDFAILED;
				}

				return SpatErrors.SPATERROR_NOERROR;
			}
		}

		/// <summary>
		/// Trims the word, then records the audio as a pronunciation for it; an exception from the
		/// callback becomes SPATERROR_TRAINBYSOUNDFAILED.
		/// </summary>
		public SpatErrors TrainWordBySound(string word, string sAudioPath)
		{
			if (sat == null)
				return SpatErrors.SPATERROR_SATISNULL;

			using (new SpatLog("SpatWrapper", "TrainWordBySound", word + ", " + sAudioPath))
			{
				string grapheme = GetTrimmedGrapheme(word);
				try
				{
					sat.TrainWordBySound(grapheme, sAudioPath, true);
				}
				catch (Exception ex)
				{
					SpatLog.Trace("SpatWrapper", "TrainWordBySound", ex.ToString(), 
						SmIaErrorLevel.SMIA_ERROR_LEVEL_ERROR);
					return SpatErrors.SPATERROR_TRAINBYSOUNDFAILED;
				}

				return SpatErrors.SPATERROR_NOERROR;
			}
		}

		/// <summary>
		/// ToArray copies the list into the array passed by ref, so the caller's list is unchanged
		/// by whatever the callback does to the array. A null word or list throws before the try.
		/// </summary>
		public SpatErrors AddWord(string word, List<string> transcriptions)
		{
			if (sat == null)
				return SpatErrors.SPATERROR_SATISNULL;

			using (new SpatLog("SpatWrapper", "AddWord", String.Format("word: {0}", word))) {
				string grapheme = GetTrimmedGrapheme(word);

				string[] trans = transcriptions.ToArray();

				try
				{
					sat.AddWord(grapheme, ref trans, true);
				}
				catch (Exception ex)
				{
					SpatLog.Trace("SpatWrapper", "AddWord", ex.ToString(), 
						SmIaErrorLevel.SMIA_ERROR_LEVEL_ERROR);
					return SpatErrors.SPATERROR_ADDWORDFAILED;
				}

				return SpatErrors.SPATERROR_NOERROR;
			}
		}

		/// <summary>
		/// Same flow as AddWord but calls TrainWord; a failure becomes SPATERROR_TRAINWORDFAILED.
		/// </summary>
		public SpatErrors TrainWord(string word, List<string> transcriptions)
		{
			if (sat == null)
				return SpatErrors.SPATERROR_SATISNULL;

			using (new SpatLog("SpatWrapper", "TrainWord", String.Format("word: {0}", word)))
			{
				string grapheme = this.GetTrimmedGrapheme(word);

				string[] trans = transcriptions.ToArray();

				try
				{
					sat.TrainWord(grapheme, ref trans, true);
				}
				catch (Exception ex)
				{
					SpatLog.Trace("SpatWrapper", "TrainWord", ex.ToString(), 
						SmIaErrorLevel.SMIA_ERROR_LEVEL_ERROR);
					return SpatErrors.SPATERROR_TRAINWORDFAILED;
				}

				return SpatErrors.SPATERROR_NOERROR;
			}
		}

		/// <summary>
		/// Resets the trimmed word's transcriptions. Traces are written under the name
		/// DeleteCustomTranscriptions, which is what to search the log for.
		/// </summary>
		public SpatErrors ResetTranscriptions (string word)
		{
			if (sat == null)
				return SpatErrors.SPATERROR_SATISNULL;

			using (new SpatLog("SpatWrapper", "DeleteCustomTranscriptions", String.Format("word: {0}", word))) {
				GetTrimmedGrapheme(word);
				string grapheme = GetTrimmedGrapheme(word);
				try
				{
					sat.ResetTranscriptions(GetTrimmedGrapheme(word), true);
				}
				catch (Exception ex)
				{
					SpatLog.Trace("SpatWrapper", "DeleteCustomTranscriptions", ex.ToString(), 
						SmIaErrorLevel.SMIA_ERROR_LEVEL_ERROR);
					return SpatErrors.SPATERROR_RESETTRANSFAILED;
				}

				return SpatErrors.SPATERROR_NOERROR;
			}
		}

		/// <summary>
		/// Disabling is EnableWord with false. Unlike add, train and reset, the word is passed
		/// untrimmed.
		/// </summary>
		public SpatErrors DisableWord (string word)
		{
			if (sat == null)
				return SpatErrors.SPATERROR_SATISNULL;

			using (new SpatLog("SpatWrapper", "DisableWord", String.Format("word: {0}", word))) {
				try
				{
					sat.EnableWord(word, false, true);
				}
				catch (Exception ex)
				{
					SpatLog.Trace("SpatWrapper", "DisableWord", ex.ToString(), 
						SmIaErrorLevel.SMIA_ERROR_LEVEL_ERROR);
					return SpatErrors.SPATERROR_DISABLEWORDFAILED;
				}

				return SpatErrors.SPATERROR_NOERROR;
			}
		}

		/// <summary>
		/// Enables the word untrimmed; exceptions are traced under the name UndeleteWord and become
		/// SPATERROR_ENABLEWORDFAILED.
		/// </summary>
		public SpatErrors EnableWord (string word)
		{
			if (sat == null)
				return SpatErrors.SPATERROR_SATISNULL;

			using (new SpatLog("SpatWrapper", "EnableWord", String.Format("word: {0}", word))) {
				try
				{
					sat.EnableWord(word, true, true);
				}
				catch (Exception ex)
				{
					SpatLog.Trace("SpatWrapper", "UndeleteWord", ex.ToString(), 
						SmIaErrorLevel.SMIA_ERROR_LEVEL_ERROR);
					return SpatErrors.SPATERROR_ENABLEWORDFAILED;
				}

				return SpatErrors.SPATERROR_NOERROR;
			}
		}

		/// <summary>
		/// Same pattern as CanAddWord; exceptions are traced under the name IsGraphemeDeletable.
		/// </summary>
		public bool CanDisableWord (string word)
		{
			bool bCanDisable = false;

			if (String.IsNullOrEmpty(word))
			{ return false; }

			using (new SpatLog("SpatWrapper", "CanDisableWord", word))
			{
				try
				{
					bCanDisable = sat.CanDisableWord(word, true);
				}
				catch (Exception ex)
				{
					SpatLog.Trace("SpatWrapper", "IsGraphemeDeletable", ex.ToString(), 
						SmIaErrorLevel.SMIA_ERROR_LEVEL_ERROR);
				}
			}

			return bCanDisable;
		}

		/// <summary>
		/// False for empty input or any exception, otherwise whether the word is disabled in the
		/// user-specific lexicon.
		/// </summary>
		public bool IsWordDisabled (string word)
		{
			bool bIsWordDisabled = false;

			if (String.IsNullOrEmpty(word))
			{ return false; }

			using (new SpatLog("SpatWrapper", "IsWordDisabled", word))
			{
				try
				{
					bIsWordDisabled = sat.IsWordDisabled(word, true);
				}
				catch (Exception ex)
				{
					SpatLog.Trace("SpatWrapper", "IsWordDisabled", ex.ToString(), 
						SmIaErrorLevel.SMIA_ERROR_LEVEL_ERROR);
				}
			}

			return bIsWordDisabled;
		}

		/// <summary>
		/// The only query here that passes no lexicon flag. Exceptions are traced under the name
		/// IsWordDisabled.
		/// </summary>
		public bool IsWordInGrammar(string word)
		{
			bool bIsWordInGrammar = false;

			if (String.IsNullOrEmpty(word))
			{ return false; }

			using (new SpatLog("SpatWrapper", "IsWordInGrammar", word))
			{
				try
				{
					bIsWordInGrammar = sat.IsWordInGrammar(word);
				}
				catch (Exception ex)
				{
					SpatLog.Trace("SpatWrapper", "IsWordDisabled", ex.ToString(), 
						SmIaErrorLevel.SMIA_ERROR_LEVEL_ERROR);
				}
			}

			return bIsWordInGrammar;
		}

		/// <summary>
		/// Trim removes leading and trailing white space: " hello " becomes "hello" and a warning
		/// is traced. For every caller, that warning is labeled AddWordBySound. A null word throws.
		/// </summary>
		private string GetTrimmedGrapheme(string word)
		{
			string trimmedWord = word.Trim();
			if (word != trimmedWord)
			{
				SpatLog.Trace("SpatWrapper", "AddWordBySound",
					String.Format("Grapheme was trimmed from '{0}' to '{1}'", word, trimmedWord),
					SmIaErrorLevel.SMIA_ERROR_LEVEL_WARNING);
			}

			return trimmedWord;
		}

		/// <summary>
		/// No null guard on the callback; a null callback throws inside the try and yields false.
		/// </summary>
		public bool IsCalledFromPLM()
		{
			bool res = false;
			using (new SpatLog("SpatWrapper", "IsCalledFromPLM", ""))
			{
				try
				{
					res = sat.IsCalledFromPLM();
				}
				catch (Exception ex)
				{
					SpatLog.Trace("SpatWrapper", "IsCalledFromPLM", ex.ToString(), SmIaErrorLevel.SMIA_ERROR_LEVEL_ERROR);
				}
			}
			return res;
		}

		/// <summary>
		/// Returns true only when the callback's ShowPLM returned without throwing; all arguments
		/// are passed through unchanged.
		/// </summary>
		public bool ShowPLM(IntPtr windowHandle, string culture, string languagePath, string skinPath, bool bDisplayShare)
		{
			bool res = false;
			using (new SpatLog("SpatWrapper", "ShowPLM", ""))
			{
				try
				{
					sat.ShowPLM(windowHandle, culture, languagePath, skinPath, bDisplayShare);
					res = true;
				}
				catch (Exception ex)
				{
					SpatLog.Trace("SpatWrapper", "ShowPLM", ex.ToString(), SmIaErrorLevel.SMIA_ERROR_LEVEL_ERROR);
				}
			}
			return res;
		}
  }
}
