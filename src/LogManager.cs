/*
 * Writes timestamped trace lines to the console and to tracelog.txt next to the executable. The
 * static constructor deletes any earlier log, enables writing, then records assembly, OS, memory,
 * culture and screen details. Any failure clears the shared flag, so every later Write call does
 * nothing.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace SmartMahjongg
{
	public sealed class LogManager
	{
		static string _logfile;
		static bool _canwritelogfile;

		/// <summary>
		/// Private constructor; all members are static.
		/// </summary>
		LogManager()
		{
		}

		static LogManager()
		{
			_logfile = "";
			_canwritelogfile = false;
			try
			{
				_logfile = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "tracelog.txt");
				if (File.Exists(_logfile))
				{
					File.Delete(_logfile);
				}
				// The flag must be set before Diagnostic runs, because Write returns at once while
				// it is false.
				_canwritelogfile = true;

				Diagnostic();
			}
			catch (Exception)
			{
				_canwritelogfile = false;
				MessageBox.Show("ERROR! Can't create a new log file!");
			}
		}

		public static void Write(string message)
		{
			// Once disabled, logging stays off for the rest of the process.
			if (!_canwritelogfile) return;

			try
			{
				// DateTime.Now.ToString() formats the timestamp in the current culture.
				string s = String.Format("{0} {1}",	DateTime.Now.ToString(), message);
				Console.WriteLine(s);

				// The file is opened, appended to and closed on each call, so each line is on disk
				// before Write returns.
				using (StreamWriter sw = File.AppendText(_logfile))
				{
					sw.WriteLine(s);
					sw.Flush();
				}
			}
			catch (Exception)
			{
				// Turning logging off stops later failures from showing further message boxes.
				_canwritelogfile = false;
				MessageBox.Show("ERROR! Can't write to the log file!");
			}
		}

		static void Diagnostic()
		{
			// Assembly Name
			Assembly asm = Assembly.GetExecutingAssembly();
			Write("Assembly Name: " + asm.GetName().Name);

			// Assembly Path
			Write("Assembly Path: " + Path.GetDirectoryName(asm.Location));

			// Assembly Version
			Write("Assembly Version: " + asm.GetName().Version.ToString());

			// OS Version
			Write("OS Version: " + System.Environment.OSVersion.ToString());

			// Compact Framework Version
			Write(".NETCF Version: " + System.Environment.Version.ToString());

			// Memory
			Write("GC total memory bytes allocated: " + System.GC.GetTotalMemory(false).ToString());

			// Current UI Culture Name
			Write("Current UI Culture: " + System.Globalization.CultureInfo.CurrentUICulture.Name);

			// Current UI Culture Parent Name
			Write("Current UI Culture Parent: " + System.Globalization.CultureInfo.CurrentUICulture.Parent.Name);
	
			// Screen bounds
			Write("Screen Width: " + System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width.ToString());

			Write("Screen Height: " + System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height.ToString());
		}
	}
}
