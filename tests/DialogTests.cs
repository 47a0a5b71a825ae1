/*
 * Drives OptionsForm and StatisticForm through their controls, found by type and text, and checks
 * what they write into Settings or show from it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using NUnit.Framework;

namespace SmartMahjongg.Tests
{
	[TestFixture]
	public class DialogTests
	{
		// The controls of a form whose text is given, or all of that type for null.
		static List<T> Find<T>(Control parent, string text) where T : Control
		{
			List<T> found = new List<T>();
			foreach (Control c in parent.Controls)
			{
				// Recurses into every child, so controls inside panels or group boxes are found
				// too.
				if (c is T && (text == null || c.Text == text))
					found.Add((T)c);
				found.AddRange(Find<T>(c, text));
			}
			return found;
		}

		[Test]
		public void ClosingOptionsWritesTheChoicesIntoSettings()
		{
			Settings.Tileset = "a";
			Settings.Layout = "0";
			Settings.GameNumber = 5;
			OptionsForm form = new OptionsForm();
			form.Show();
			Find<RadioButton>(form, Settings.GetString("optionTilesetCards"))[0].Checked = true;
			Find<RadioButton>(form, Settings.GetString("optionLayoutTurrets"))[0].Checked = true;
			Find<TextBox>(form, "5")[0].Text = "1234";
			// Closing stores the choices: the cards option becomes tileset "b" and Turrets layout
			// "2".
			form.Close();
			Assert.AreEqual("b", Settings.Tileset);
			Assert.AreEqual("2", Settings.Layout);
			Assert.AreEqual(1234, Settings.GameNumber);

			form = new OptionsForm();
			form.Show();
			// An empty game-number box is stored as -1.
			Find<TextBox>(form, "1234")[0].Text = "";
			form.Close();
			Assert.AreEqual(-1, Settings.GameNumber);
		}

		[Test]
		public void ChoosingGermanInOptionsRelabels()
		{
			OptionsForm form = new OptionsForm();
			form.Show();
			try
			{
				// The language takes effect at once: GetString and the open form's labels switch
				// without closing it.
				Find<ComboBox>(form, null)[0].SelectedIndex = Settings.SupportedLanguages.IndexOf("de");
				Assert.AreEqual("Aktion", Settings.GetString("menuAction"));
				Assert.AreEqual(1, Find<Label>(form, "Sprache:").Count);
			}
			finally
			{
				// Restored so that later tests read English strings.
				Settings.Language = "en";
				form.Close();
			}
		}

		[Test]
		public void StatisticShowsRateAndAverages()
		{
			Settings.GamesStarted = 8;
			Settings.GamesWon = 2;
			Settings.UsedHints = 6;
			Settings.UsedUndos = 4;
			StatisticForm form = new StatisticForm();
			form.Show();
			List<string> texts = Find<Label>(form, null).ConvertAll(l => l.Text);
			form.Close();
			// 2 won of 8 started is 25.0 percent; 6 hints and 4 undos over 8 games average 0.75
			// and 0.50, formatted in Settings.Culture.
			Assert.Contains(25.0.ToString("F1", Settings.Culture), texts);
			Assert.Contains(0.75.ToString("F2", Settings.Culture), texts);
			Assert.Contains(0.5.ToString("F2", Settings.Culture), texts);
		}
	}
}
