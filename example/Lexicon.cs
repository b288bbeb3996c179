/*
 * The example host's lexicon, in memory: words with their transcriptions, disabled words, the
 * grammar's words, similar words (same first letter), user, context and the selected word.
 * Every call the trainer makes passes Call, which prints those that change the lexicon.
 */
using System;
using System.Collections.Generic;
using TalleRia.InterActive.SpeechAccuracyTrainer.Internal;

namespace TalleRia.InterActive.SpeechAccuracyTrainer.Example
{
	/// <summary>
	/// Lexicon answers the trainer from public collections that a host fills before showing the
	/// trainer and reads afterwards; every method except GetUser, GetConText and IsCalledFromPLM
	/// passes through Call first.
	/// </summary>
	public class Lexicon : ISpeechAccuracyTrainer
	{
		/// <summary>
		/// Maps each grapheme to its transcriptions; a word added or trained by sound holds its
		/// audio path as its single entry, and a reset word keeps its key with an empty array, so
		/// the Can checks below still treat it as known.
		/// </summary>
		public Dictionary<string, string[]> m_oWords = new Dictionary<string, string[]>();
		/// <summary>
		/// Kept apart from m_oWords, so a disabled word keeps its transcriptions, and a word can be
		/// disabled without being in the lexicon.
		/// </summary>
		public HashSet<string> m_oDisabled = new HashSet<string>();
		/// <summary>
		/// Read only by IsWordInGrammar; nothing in this class adds to it.
		/// </summary>
		public HashSet<string> m_oGrammar = new HashSet<string>();
		public bool m_bCalledFromPLM;
		public string m_sSelectedWord = "";
		public string m_sUser = Environment.UserName;
		public string m_sConText = "general";
		/// <summary>
		/// The word TrainingFinished got last.
		/// </summary>
		public string m_sFinished;

		/// <summary>
		/// Only calls marked as changes are printed, and queries pass false, so the output lists
		/// just the lexicon's edits; being virtual, a subclass can record every call instead.
		/// </summary>
		protected virtual void Call(string a_sCall, bool a_bChange)
		{
			if (a_bChange)
				Console.WriteLine(a_sCall);
		}

		public void AddWord(string a_grapheme, ref string[] a_phoneticTranscriptions, bool a_bUserSpecific)
		{
			Call("AddWord " + a_grapheme + " " + String.Join("|", a_phoneticTranscriptions), true);
			// Adding a word that already exists replaces its transcriptions rather than failing;
			// AddWord and TrainWord differ only in the name they print.
			m_oWords[a_grapheme] = a_phoneticTranscriptions;
		}

		public void TrainWord(string a_grapheme, ref string[] a_phoneticTranscriptions, bool a_bUserSpecific)
		{
			Call("TrainWord " + a_grapheme + " " + String.Join("|", a_phoneticTranscriptions), true);
			m_oWords[a_grapheme] = a_phoneticTranscriptions;
		}

		public void AddWordBySound(string a_grapheme, string a_audioPath, bool a_bUserSpecific)
		{
			Call("AddWordBySound " + a_grapheme + " " + a_audioPath, true);
			// The audio path becomes the word's only entry and replaces any transcriptions it had.
			m_oWords[a_grapheme] = new string[] { a_audioPath };
		}

		public void TrainWordBySound(string a_grapheme, string a_audioPath, bool a_bUserSpecific)
		{
			Call("TrainWordBySound " + a_grapheme + " " + a_audioPath, true);
			m_oWords[a_grapheme] = new string[] { a_audioPath };
		}

		public void ResetTranscriptions(string a_grapheme, bool a_bSharedLexicon)
		{
			Call("ResetTranscriptions " + a_grapheme, true);
			// The key is kept with an empty array instead of being removed, so CanAddWord stays
			// false for a reset word.
			m_oWords[a_grapheme] = new string[0];
		}

		public void EnableWord(string a_word, bool a_enable, bool a_bSharedLexicon)
		{
			Call("EnableWord " + a_word + " " + a_enable, true);
			// HashSet Add and Remove ignore duplicates and absent words, so enabling an enabled
			// word or disabling a disabled one changes nothing.
			if (a_enable)
				m_oDisabled.Remove(a_word);
			else
				m_oDisabled.Add(a_word);
		}

		public bool CanResetTranscriptions(string a_grapheme, bool a_bUserSpecific)
		{
			Call("CanResetTranscriptions " + a_grapheme, false);
			// Reset, train, train by sound and disable are allowed exactly for words already in
			// m_oWords, and adding only for words not in it; the a_bUserSpecific flags are not
			// consulted.
			return m_oWords.ContainsKey(a_grapheme);
		}

		public bool CanAddWord(string a_grapheme, bool a_bUserSpecific)
		{
			Call("CanAddWord " + a_grapheme, false);
			return !m_oWords.ContainsKey(a_grapheme);
		}

		public bool CanTrainWordBySound(string a_grapheme, bool a_bUserSpecific)
		{
			Call("CanTrainWordBySound " + a_grapheme, false);
			return m_oWords.ContainsKey(a_grapheme);
		}

		public bool CanDisableWord(string a_grapheme, bool a_bUserSpecific)
		{
			Call("CanDisableWord " + a_grapheme, false);
			return m_oWords.ContainsKey(a_grapheme);
		}

		public bool CanTrainWord(string a_grapheme, bool a_bUserSpecific)
		{
			Call("CanTrainWord " + a_grapheme, false);
			return m_oWords.ContainsKey(a_grapheme);
		}

		public bool IsGraphemeTranscribable(string a_grapheme, bool a_strictMode)
		{
			Call("IsGraphemeTranscribable " + a_grapheme, false);
			// Every grapheme counts as transcribable, whatever the strict mode.
			return true;
		}

		public bool IsWordDisabled(string a_word, bool a_bUserSpecific)
		{
			Call("IsWordDisabled " + a_word, false);
			return m_oDisabled.Contains(a_word);
		}

		public bool IsWordInGrammar(string a_word)
		{
			Call("IsWordInGrammar " + a_word, false);
			return m_oGrammar.Contains(a_word);
		}

		public string[] GetPhoneticTranscriptions(string a_grapheme, bool a_strictMode)
		{
			Call("GetPhoneticTranscriptions " + a_grapheme, false);
			string[] aTranscriptions;
			// An unknown word gives null, not an empty array; a reset word gives its empty array.
			return m_oWords.TryGetValue(a_grapheme, out aTranscriptions) ? aTranscriptions : null;
		}

		public string[] GetSimilarWords(string a_grapheme)
		{
			Call("GetSimilarWords " + a_grapheme, false);
			// Keeps the other keys that share a_grapheme's first character; the length check stops
			// an empty grapheme from being indexed and yields no matches. With hello, help and
			// world stored, "hello" gives just "help".
			return new List<string>(m_oWords.Keys).FindAll(s => s != a_grapheme && a_grapheme.Length != 0 && s[0] == a_grapheme[0]).ToArray();
		}

		public string[] GetFormatStrings()
		{
			Call("GetFormatStrings", false);
			// One fixed date format, which the form joins with "; " into its formats label.
			return new string[] { "dd.MM.yyyy" };
		}

		public string GetSelectedWord()
		{
			Call("GetSelectedWord", false);
			return m_sSelectedWord;
		}

		public string GetUser()
		{
			return m_sUser;
		}

		public string GetConText()
		{
			return m_sConText;
		}

		public void TrainingFinished(string a_newGrapheme)
		{
			// A null word is printed as "(no word)" but stored as null.
			Call("TrainingFinished " + (a_newGrapheme ?? "(no word)"), true);
			m_sFinished = a_newGrapheme;
		}

		public bool IsCalledFromPLM()
		{
			return m_bCalledFromPLM;
		}

		public void ShowPLM(IntPtr windowHandle, string culture, string languagePath, string skinPath, bool bDisplay)
		{
			// Only whether a window handle was given is printed, so the output does not depend on
			// the handle's value.
			Call("ShowPLM " + (windowHandle != IntPtr.Zero) + " " + culture + " " + languagePath + " " + skinPath + " " + bDisplay, true);
		}
	}
}
