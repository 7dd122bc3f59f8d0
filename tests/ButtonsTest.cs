/*
 * Drives Form1's buttons through its private fields, which Tool.Get reads by reflection, and
 * checks which buttons are enabled and what their dialogs do. Each test starts from a shown form
 * listing a source folder with two one-byte .Wpp files. Dialog presses a button and, from
 * Application.Idle, catches the first other visible form, so the test can answer a modal dialog
 * from inside its loop.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NEO_Converter;
using Xunit;

public class ButtonsTest
{
	static Form1 FormWithTwoFiles(out string source)
	{
		source = Tool.NewFolder();
		File.WriteAllBytes(Path.Combine(source, "a.Wpp"), new byte[1]);
		File.WriteAllBytes(Path.Combine(source, "b.Wpp"), new byte[1]);
		Form1 form = Tool.NewForm(source, Tool.NewFolder());
		form.Show();
		return form;
	}

	// Presses the button and, while the dialog it opens waits, calls close on it; returns that dialog.
	static Form Dialog(Form1 form, string button, Action<Form> close)
	{
		// shown stays null until a dialog is seen, so close runs once even though Idle fires many
		// times. The handler is removed in finally so later tests' forms are not touched.
		Form shown = null;
		EventHandler idle = (sender, e) =>
		{
			Form open = Application.OpenForms.Cast<Form>().FirstOrDefault(other => other != form && other.Visible);
			if (open != null && shown == null)
			{
				shown = open;
				close(open);
			}
		};
		Application.Idle += idle;
		try
		{
			Tool.Get<Button>(form, button).PerformClick();
		}
		finally
		{
			Application.Idle -= idle;
		}
		return shown;
	}

	[Fact]
	public void SourceFolderBrowserRebuildsTheList()
	{
		string source;
		using (Form1 form = FormWithTwoFiles(out source))
		{
			// A third file is added after the list was built, and everything is unchecked first.
			// The expected three checked items can then only come from the list being read again
			// when the browser is accepted.
			File.WriteAllBytes(Path.Combine(source, "c.Wpp"), new byte[1]);
			Tool.Get<Button>(form, "buttonUnchecked").PerformClick();
			Assert.NotNull(Dialog(form, "buttonSourceRef", open => open.AcceptButton.PerformClick()));
			CheckedListBox list = Tool.Get<CheckedListBox>(form, "checkedFileList");
			Assert.Equal(3, list.CheckedItems.Count);
			Assert.False(Tool.Get<Button>(form, "buttonCheckedAll").Enabled);
		}
	}

	[Fact]
	public void CheckButtonsAndDestinationEnableTheButtons()
	{
		string source;
		using (Form1 form = FormWithTwoFiles(out source))
		{
			CheckedListBox list = Tool.Get<CheckedListBox>(form, "checkedFileList");
			TextBox dest = Tool.Get<TextBox>(form, "destFolderName");
			// Reads the enabled state of check all, uncheck all and convert as three digits. For
			// example, "110" means only convert is off.
			Func<string> buttons = () => string.Concat(new[] { "buttonCheckedAll", "buttonUnchecked", "buttonConvert" }
				.Select(name => Tool.Get<Button>(form, name).Enabled ? "1" : "0"));
			Tool.Get<Button>(form, "buttonUnchecked").PerformClick();
			Assert.Equal("100", buttons());
			list.SetItemChecked(1, true);
			Assert.Equal("111", buttons());
			// An empty destination is expected to turn convert off even with items checked.
			dest.Text = "";
			Assert.Equal("110", buttons());
			Tool.Get<Button>(form, "buttonCheckedAll").PerformClick();
			// With every item checked, check all is off. Convert stays off until a destination is
			// set again, here the source folder itself.
			Assert.Equal("010", buttons());
			dest.Text = source;
			Assert.Equal("011", buttons());
		}
	}

	[Fact]
	public void CautionOpensTheCautionDialog()
	{
		string source;
		using (Form1 form = FormWithTwoFiles(out source))
		{
			Form shown = Dialog(form, "buttonCaution", open => open.CancelButton.PerformClick());
			Assert.IsType<CautionDialog>(shown);
			// Cancel closes the caution dialog, so the form it returned is no longer visible.
			Assert.False(shown.Visible);
		}
	}
}
