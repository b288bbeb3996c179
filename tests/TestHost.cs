/*
 * The tests' own host: a lexicon in memory that records every call it gets in m_oCalls and,
 * when m_bFail is set, throws from every call as a failing host would.
 */
using System;
using System.Collections.Generic;
using TalleRia.InterActive.SpeechAccuracyTrainer.Internal;

namespace TalleRia.InterActive.SpeechAccuracyTrainer.Tests
{
	public class TestHost : ISpeechAccuracyTrainer
	{
		public Dictionary<string, string[]> m_oWords = new Dictionary<string, string[]>();
		public HashSet<string> m_oDisabled = new HashSet<string>();
		public List<string> m_oCalls = new List<string>();
		public bool m_bFail;
		public bool m_bCalledFromPLM;
		public string m_sSelectedWord = "";
		public string m_sFinished = "(not called)";

		private void Call(string a_sCall)
		{
			m_oCalls.Add(a_sCall);
			if (m_bFail)
				throw new InvalidOperationException("host failed: " + a_sCall);
		}

		public void AddWord(string a_grapheme, ref string[] a_phoneticTranscriptions, bool a_bUserSpecific)
		{
			Call("AddWord " + a_grapheme + " " + String.Join("|", a_phoneticTranscriptions));
			m_oWords[a_grapheme] = a_phoneticTranscriptions;
		}

		public void TrainWord(string a_grapheme, ref string[] a_phoneticTranscriptions, bool a_bUserSpecific)
		{
			Call("TrainWord " + a_grapheme + " " + String.Join("|", a_phoneticTranscriptions));
			m_oWords[a_grapheme] = a_phoneticTranscriptions;
		}

		public void AddWordBySound(string a_grapheme, string a_audioPath, bool a_bUserSpecific)
		{
			Call("AddWordBySound " + a_grapheme + " " + a_audioPath);
			m_oWords[a_grapheme] = new string[] { a_audioPath };
		}

		public void TrainWordBySound(string a_grapheme, string a_audioPath, bool a_bUserSpecific)
		{
			Call("TrainWordBySound " + a_grapheme + " " + a_audioPath);
			m_oWords[a_grapheme] = new string[] { a_audioPath };
		}

		public void ResetTranscriptions(string a_grapheme, bool a_bSharedLexicon)
		{
			Call("ResetTranscriptions " + a_grapheme);
			m_oWords[a_grapheme] = new string[0];
		}

		public void EnableWord(string a_word, bool a_enable, bool a_bSharedLexicon)
		{
			Call("EnableWord " + a_word + " " + a_enable);
			if (a_enable)
				m_oDisabled.Remove(a_word);
			else
				m_oDisabled.Add(a_word);
		}

		public bool CanResetTranscriptions(string a_grapheme, bool a_bUserSpecific)
		{
			Call("CanResetTranscriptions " + a_grapheme);
			return m_oWords.ContainsKey(a_grapheme);
		}

		public bool CanAddWord(string a_grapheme, bool a_bUserSpecific)
		{
			Call("CanAddWord " + a_grapheme);
			return !m_oWords.ContainsKey(a_grapheme);
		}

		public bool CanTrainWordBySound(string a_grapheme, bool a_bUserSpecific)
		{
			Call("CanTrainWordBySound " + a_grapheme);
			return m_oWords.ContainsKey(a_grapheme);
		}

		public bool CanDisableWord(string a_grapheme, bool a_bUserSpecific)
		{
			Call("CanDisableWord " + a_grapheme);
			return m_oWords.ContainsKey(a_grapheme);
		}

		public bool CanTrainWord(string a_grapheme, bool a_bUserSpecific)
		{
			Call("CanTrainWord " + a_grapheme);
			return m_oWords.ContainsKey(a_grapheme);
		}

		public bool IsGraphemeTranscribable(string a_grapheme, bool a_strictMode)
		{
			Call("IsGraphemeTranscribable " + a_grapheme);
			return true;
		}

		public bool IsWordDisabled(string a_word, bool a_bUserSpecific)
		{
			Call("IsWordDisabled " + a_word);
			return m_oDisabled.Contains(a_word);
		}

		public bool IsWordInGrammar(string a_word)
		{
			Call("IsWordInGrammar " + a_word);
			return a_word == "hello";
		}

		public string[] GetPhoneticTranscriptions(string a_grapheme, bool a_strictMode)
		{
			Call("GetPhoneticTranscriptions " + a_grapheme);
			string[] aTranscriptions;
			return m_oWords.TryGetValue(a_grapheme, out aTranscriptions) ? aTranscriptions : null;
		}

		public string[] GetSimilarWords(string a_grapheme)
		{
			Call("GetSimilarWords " + a_grapheme);
			return new List<string>(m_oWords.Keys).FindAll(s => s != a_grapheme && a_grapheme.Length != 0 && s[0] == a_grapheme[0]).ToArray();
		}

		public string[] GetFormatStrings()
		{
			Call("GetFormatStrings");
			return new string[] { "dd.MM.yyyy" };
		}

		public string GetSelectedWord()
		{
			Call("GetSelectedWord");
			return m_sSelectedWord;
		}

		public string GetUser()
		{
			return "tester";
		}

		public string GetConText()
		{
			return "general";
		}

		public void TrainingFinished(string a_newGrapheme)
		{
			m_sFinished = a_newGrapheme;
		}

		public bool IsCalledFromPLM()
		{
			return m_bCalledFromPLM;
		}

		public void ShowPLM(IntPtr windowHandle, string culture, string languagePath, string skinPath, bool bDisplay)
		{
			Call("ShowPLM " + (windowHandle != IntPtr.Zero) + " " + culture + " " + languagePath + " " + skinPath + " " + bDisplay);
		}
	}
}
