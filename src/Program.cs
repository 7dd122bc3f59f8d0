/*
 * Runs Form1 as the main window on an STA thread; closing it ends the program.
 */
using System;
using System.Windows.Forms;

namespace NEO_Converter
{
	/// <summary>
	/// アプリケーションの開始点です。
	/// </summary>
	static class Program
	{
		[STAThread]
		static void Main()
		{
			Application.Run(new Form1());
		}
	}
}
