/*
 * Plain test runner: runs every public static method whose name starts with Test in this
 * assembly and prints 'N passed, N failed'; the exit code is the number failed.
 */
using System;
using System.Reflection;

namespace TalleRia.InterActive.SpeechAccuracyTrainer.Tests
{
	public static class Program
	{
		[STAThread]
		public static int Main()
		{
			// As in the example: Mono's input methods crash when DoEvents and the trainer thread meet.
			Environment.SetEnvironmentVariable("MONO_WINFORMS_XIM_STYLE", "disabled");
			int iPassed = 0, iFailed = 0;
			foreach (Type oType in typeof(Program).Assembly.GetTypes())
			{
				foreach (MethodInfo oMethod in oType.GetMethods(BindingFlags.Public | BindingFlags.Static))
				{
					if (!oMethod.Name.StartsWith("Test"))
						continue;
					try
					{
						oMethod.Invoke(null, null);
						iPassed++;
						Console.WriteLine("PASS " + oType.Name + "." + oMethod.Name);
					}
					catch (TargetInvocationException e)
					{
						iFailed++;
						Console.WriteLine("FAIL " + oType.Name + "." + oMethod.Name + ": " + e.InnerException);
					}
				}
			}
			Console.WriteLine("{0} passed, {1} failed", iPassed, iFailed);
			return iFailed;
		}

		public static void Check(bool a_bCondition, string a_sWhat)
		{
			if (!a_bCondition)
				throw new Exception("Check failed: " + a_sWhat);
		}
	}
}
