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
			try
			{
				InFreshDomain(SaveSome);
				Assert.AreEqual("b 2 77", InFreshDomain(Read));
				File.WriteAllText(file, "<configuration><appSettings><add key=\"Tileset\" value=\"x\" />"
					+ "<add key=\"Layout\" value=\"7\" /><add key=\"Highscore\" value=\"abc\" /></appSettings></configuration>");
				Assert.AreEqual("a 0 0", InFreshDomain(Read));
			}
			finally
			{
				File.Delete(file);
			}
		}

		// Settings reads settings.xml once per AppDomain, in its static constructor.
		static string InFreshDomain(CrossAppDomainDelegate action)
		{
			AppDomain domain = AppDomain.CreateDomain("settings", null, AppDomain.CurrentDomain.SetupInformation);
			try
			{
				domain.DoCallBack(action);
				return (string)domain.GetData("read");
			}
			finally
			{
				AppDomain.Unload(domain);
			}
		}

		static void SaveSome()
		{
			Settings.Tileset = "b";
			Settings.Layout = "2";
			Settings.Highscore = 77;
			Settings.Save();
		}

		static void Read()
		{
			AppDomain.CurrentDomain.SetData("read", Settings.Tileset + " " + Settings.Layout + " " + Settings.Highscore);
		}

		[Test]
		public void GermanIsFoundThroughItsSatellite()
		{
			Assert.Contains("de", Settings.SupportedLanguages);
			Assert.AreEqual("Aktion", Settings.GetString("menuAction", "de"));
		}
	}
}
