/*
 * The tests' own host: the example's lexicon, recording every call it gets in m_oCalls and,
 * when m_bFail is set, throwing from every call as a failing host would.
 */
using System;
using System.Collections.Generic;
using TalleRia.InterActive.SpeechAccuracyTrainer.Example;

namespace TalleRia.InterActive.SpeechAccuracyTrainer.Tests
{
	public class TestHost : Lexicon
	{
		public List<string> m_oCalls = new List<string>();
		public bool m_bFail;

		public TestHost()
		{
			m_oGrammar.Add("hello");
			m_sUser = "tester";
			m_sFinished = "(not called)";
		}

		protected override void Call(string a_sCall, bool a_bChange)
		{
			m_oCalls.Add(a_sCall);
			if (m_bFail)
				throw new InvalidOperationException("host failed: " + a_sCall);
		}
	}
}
