using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NEO_Converter;
using Xunit;

public class DialogTest
{
	// Converts a.Wpp and b.Wpp over existing converted files, pressing the named button of each
	// overwrite dialog, and 中断 while the first file converts where abort is set.
	[Theory]
	[InlineData("buttonCancel", false, 2, "")]
	[InlineData("buttonOverWriteAll", false, 1, "ab")]
	[InlineData("buttonAbort", false, 1, "")]
	[InlineData("buttonOverWrite", true, 1, "a")]
	public void EachChoiceHasItsEffect(string button, bool abort, int asked, string overwritten)
	{
		string source = Tool.NewFolder(), dest = Tool.NewFolder();
		string[] names = { "a", "b" };
		foreach (string name in names)
		{
			File.WriteAllBytes(Path.Combine(source, name + ".Wpp"), Tool.Source(new Win32.SheetData()));
			File.WriteAllText(Path.Combine(dest, name + ".WPB"), "old");
		}
		HashSet<Form> seen = new HashSet<Form>();
		EventHandler idle = (sender, e) =>
		{
			foreach (Form open in Application.OpenForms.Cast<Form>().Where(open => open.Visible && seen.Add(open)).ToArray())
			{
				if (open is CheckOverWriteDialog)
				{
					Tool.Get<Button>(open, button).PerformClick();
				}
				else if (open.GetType().Name == "MessageBoxForm")
				{
					open.Close();
				}
			}
		};
		int[] converted;
		using (Form1 form = Tool.NewForm(source, dest))
		{
			if (abort)
			{
				// Runs in Convert's first DoEvents, while the waiting dialog shows the first file.
				form.Show();
				form.BeginInvoke((MethodInvoker)(() => Tool.Get<Button>(Application.OpenForms.OfType<WaitingDialog>().Single(), "buttonAbort").PerformClick()));
			}
			converted = Tool.Run(form, idle);
		}
		Assert.Equal(asked, seen.OfType<CheckOverWriteDialog>().Count());
		Assert.Equal(overwritten, string.Concat(names.Where(name => File.ReadAllText(Path.Combine(dest, name + ".WPB")) != "old")));
		Assert.Equal(overwritten.Select(name => name - 'a').ToArray(), converted);
	}
}
