using System;
using System.Windows.Forms;

// The tests drive the main window's jobs (ProcessItem and the converters here are internal).
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("MOSSConverter.Tests")]

namespace MOSSConverter.MOSSConverterForms
{
	static class Program
	{
		/// <summary>
		/// アプリケーションのメイン エントリ ポイントです。
		/// </summary>
		[STAThread]
		static void Main()
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			// frmSitesSelect reads OptionSetting/cache relative to the working folder, so it is
			// the program's folder whatever folder the program was started from.
			Environment.CurrentDirectory = Application.StartupPath;
			Application.Run(new frmMain());
		}
	}
}
