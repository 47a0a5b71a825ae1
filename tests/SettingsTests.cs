/*
 * Checks that Settings reads its file back and falls back on invalid values, that it finds
 * languages from satellite assemblies, and that a locked trace log doesn't break LogManager.Write.
 * Because Settings loads once per AppDomain, the file tests save and read in fresh domains and
 * pass results back as domain data.
 */
using System;
using System.IO;
using NUnit.Framework;

namespace SmartMahjongg.Tests
{
	[TestFixture]
	public class SettingsTests
	{
		[Test]
		public void SettingsFileIsReadBackAndInvalidValuesFallBack()
		{
			string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "settings.xml");
			string hebrew = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "he");
			try
			{
				// a Hebrew translation beside the exe makes Hebrew a supported language
				Directory.CreateDirectory(hebrew);
				// A copy of the German satellite under "he" makes Hebrew a supported language.
				File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "de/SmartMahjongg.resources.dll"),
					Path.Combine(hebrew, "SmartMahjongg.resources.dll"), true);
				// A directory in the file's place stops Save from opening it.
				Directory.CreateDirectory(file);
				Settings.Save();	// a settings file that can't be opened is logged, not thrown
				Directory.Delete(file);
				InFreshDomain(SaveSome);
				// Saved in one fresh domain and read in another; Hebrew is kept because its
				// satellite exists.
				Assert.AreEqual("b 2 77 he", InFreshDomain(Read));
				File.WriteAllText(file, "<configuration><appSettings><add key=\"Tileset\" value=\"x\" />"
					+ "<add key=\"Layout\" value=\"7\" /><add key=\"Highscore\" value=\"abc\" /></appSettings></configuration>");
				// An unknown tileset and layout and a non-numeric highscore fall back to "a", "0"
				// and 0.
				StringAssert.StartsWith("a 0 0 ", InFreshDomain(Read));
			}
			finally
			{
				File.Delete(file);
				Directory.Delete(hebrew, true);
			}
		}

		// Settings reads settings.xml once per AppDomain, in its static constructor.
		static string InFreshDomain(CrossAppDomainDelegate action)
		{
			AppDomain domain = AppDomain.CreateDomain("settings", null, AppDomain.CurrentDomain.SetupInformation);
			try
			{
				domain.DoCallBack(action);
				// The delegate ran in the other domain, so its result only comes back through
				// SetData and GetData.
				return (string)domain.GetData("read");
			}
			finally
			{
				// Unloading drops that domain's Settings, so the next call reads settings.xml
				// afresh.
				AppDomain.Unload(domain);
			}
		}

		static void SaveSome()
		{
			Settings.Tileset = "b";
			Settings.Layout = "2";
			Settings.Highscore = 77;
			Settings.Language = "he";
			Settings.Save();
		}

		static void Read()
		{
			AppDomain.CurrentDomain.SetData("read", Settings.Tileset + " " + Settings.Layout + " " + Settings.Highscore
				+ " " + Settings.Language);
		}

		[Test]
		public void ALockedTraceLogStopsTheTraceButNotTheGame()
		{
			InFreshDomain(WriteWhileLocked);
		}

		// Writes to the trace log while it is locked; the error boxes are closed as they show.
		static void WriteWhileLocked()
		{
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
			timer.Interval = 200;
			// Ticks only while a message loop runs, such as a modal box's, and closes the first
			// open form.
			timer.Tick += delegate {
				if (System.Windows.Forms.Application.OpenForms.Count > 0)
					System.Windows.Forms.Application.OpenForms[0].Close();
			};
			timer.Start();
			LogManager.Write("before the lock");
			// FileShare.None keeps LogManager from opening the log while this handle is open.
			using (File.Open(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "tracelog.txt"),
				FileMode.OpenOrCreate, FileAccess.Read, FileShare.None))
			{
				LogManager.Write("while it is locked");
			}
			// The test passes when no exception leaves the callback.
			timer.Stop();
		}

		[Test]
		public void GermanIsFoundThroughItsSatellite()
		{
			// Found because the de folder holds SmartMahjongg.resources.dll.
			Assert.Contains("de", Settings.SupportedLanguages);
			Assert.AreEqual("Aktion", Settings.GetString("menuAction", "de"));
		}
	}
}
