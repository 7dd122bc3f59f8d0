/*
 * Checks that pressing OK hides Form1 and stores its source and destination folders. A new Form1
 * must then start from those folders and list the source folder's documents.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NEO_Converter;
using Xunit;

public class RegistryTest
{
	[Fact]
	public void ClosingKeepsTheFoldersForTheNextStart()
	{
		string source = Tool.NewFolder(), dest = Tool.NewFolder();
		File.WriteAllBytes(Path.Combine(source, "x.Wpp"), new byte[1]);
		// The form starts from two other fresh folders, so the later checks can pass only if OK
		// saved the new ones.
		using (Form1 form = Tool.NewForm(Tool.NewFolder(), Tool.NewFolder()))
		{
			form.Show();
			// The source folder browser can't be driven here; it sets this field.
			form.GetType().GetField("_sourceFolder", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(form, source);
			Tool.Get<TextBox>(form, "destFolderName").Text = dest;
			Tool.Get<Button>(form, "buttonOK").PerformClick();
			Assert.False(form.Visible);
		}
		// A plain Form1 rather than Tool.NewForm, which would overwrite the saved folders before
		// the form reads them.
		using (Form1 form = new Form1())
		{
			Assert.Equal(source, Tool.Get<Label>(form, "sourceFolderName").Text);
			Assert.Equal(dest, Tool.Get<TextBox>(form, "destFolderName").Text);
			Assert.Equal(new object[] { "x.Wpp" }, Tool.Get<CheckedListBox>(form, "checkedFileList").Items.Cast<object>().ToArray());
		}
	}
}
