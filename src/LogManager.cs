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
			if (!_canwritelogfile) return;

			try
			{
				string s = String.Format("{0} {1}",	DateTime.Now.ToString(), message);
				Console.WriteLine(s);

				using (StreamWriter sw = File.AppendText(_logfile))
				{
					sw.WriteLine(s);
					sw.Flush();
				}
			}
			catch (Exception)
			{
				_canwritelogfile = false;
				MessageBox.Show("ERROR! Can't write to the log file!");
			}
		}

		static void Diagnostic()
		{
			// Assembly Name
			Assembly asm = Assembly.GetExecutingAssembly();
			string assemblyName = asm.GetName().Name;
			Write("Assembly Name: " + assemblyName);

			// Assembly Path
			string assemblyPath = Path.GetDirectoryName(asm.Location);
			Write("Assembly Path: " + assemblyPath);

			// Assembly Version
			string assemblyVersion = asm.GetName().Version.ToString();
			Write("Assembly Version: " + assemblyVersion);

			// OS Version
			string osVersion = System.Environment.OSVersion.ToString();
			Write("OS Version: " + osVersion);

			// Compact Framework Version
			string cfVersion = System.Environment.Version.ToString();
			Write(".NETCF Version: " + cfVersion);

			// Memory
			string memory = System.GC.GetTotalMemory(false).ToString();
			Write("GC total memory bytes allocated: " + memory);

			// Current UI Culture Name
			string currentCultureName = System.Globalization.CultureInfo.CurrentUICulture.Name;
			Write("Current UI Culture: " + currentCultureName);

			// Current UI Culture Parent Name
			string currentCultureParentName = System.Globalization.CultureInfo.CurrentUICulture.Parent.Name;
			Write("Current UI Culture Parent: " + currentCultureParentName);
	
			// Screen bounds
			string screenWidth = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width.ToString();
			Write("Screen Width: " + screenWidth);

			string screenHeight = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height.ToString();
			Write("Screen Height: " + screenHeight);
		}
	}
}
