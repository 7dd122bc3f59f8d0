/*
 * Checks Form1 as it starts. It must list the saved source folder's .Wpp files in name order, all
 * checked, with convert on and check all off. When the saved folder is gone it must fall back to
 * My Documents. The assembly attribute makes tests run one at a time, because each test writes the
 * same profile values through Tool.NewForm and forms share Application.Idle.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NEO_Converter;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class StartTest
{
	[Fact]
	public void ListsTheSavedSourceFoldersDocumentsAllChecked()
	{
		string source = Tool.NewFolder();
		File.WriteAllBytes(Path.Combine(source, "b.Wpp"), new byte[1]);
		File.WriteAllBytes(Path.Combine(source, "a.Wpp"), new byte[1]);
		// b.Wpp is written before a.Wpp, and c.txt is added as well. The list is expected to hold
		// only the .Wpp files, sorted by name.
		File.WriteAllBytes(Path.Combine(source, "c.txt"), new byte[1]);
		using (Form1 form = Tool.NewForm(source, Tool.NewFolder()))
		{
			CheckedListBox list = Tool.Get<CheckedListBox>(form, "checkedFileList");
			Assert.Equal(new object[] { "a.Wpp", "b.Wpp" }, list.Items.Cast<object>().ToArray());
			Assert.Equal(2, list.CheckedItems.Count);
			Assert.True(Tool.Get<Button>(form, "buttonConvert").Enabled);
			Assert.False(Tool.Get<Button>(form, "buttonCheckedAll").Enabled);
		}
	}

	[Fact]
	public void ASavedSourceFolderThatIsGoneFallsBackToMyDocuments()
	{
		// The saved source is a path inside a fresh folder that is never created.
		using (Form1 form = Tool.NewForm(Path.Combine(Tool.NewFolder(), "gone"), Tool.NewFolder()))
		{
			Assert.Equal(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), Tool.Get<Label>(form, "sourceFolderName").Text);
		}
	}
}
