/*
 * Runs a fixed dialog that lists the .Wpp files at the top level of a source folder, lets the user
 * check them, and writes each checked one as a .WPB document in a destination folder. For each
 * file, a native call reads the data into an unmanaged buffer. The code then reads a sheet header
 * and a counted run of data blocks, bounds-checking every read against _dataTop and _dataSize, and
 * turns each block kind into a part on one page of a reused Document. Positions stored in tenths
 * are divided by 10 and shifted by _cordOffset, which each file's sheet size sets before any part
 * is built. _noCheck mutes the list's ItemCheck handler during bulk check changes, _overWiteOk
 * carries an "overwrite all" answer across one run, and the two folders are kept in the registry
 * through RegistryTool.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GrapeSystems.Core.Common;
using GrapeSystems.Core.Drawing.Fx20;
using GrapeSystems.Core.Parts;
using GrapeSystems.Core.Parts.Figures;
using GrapeSystems.Core.Parts.Group;
using GrapeSystems.Core.Parts.Text;
using GrapeSystems.Core.Papers;
using GrapeSystems.Documents;
using GrapeSystems.Pstyle.Common;
using GrapeSystems.Pstyle.Parts.Images;
using GrapeSystems.Pstyle.Parts.Text;
using System.IO;

namespace NEO_Converter
{
	/// <summary>
	/// Form1 の概要の説明です。
	/// </summary>
	public class Form1 : System.Windows.Forms.Form
	{
		/// <summary>
		/// Used in two places: it is the only entry in the document-file table that Convert
		/// registers, and it is the extension SaveFile puts on each output name, so "plan.Wpp" is
		/// saved as "plan.WPB".
		/// </summary>
		private const string _documentBinaryExtension = ".WPB";
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button buttonConvert;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label sourceFolderName;
		private System.Windows.Forms.Button buttonSourceRef;
		private System.Windows.Forms.CheckedListBox checkedFileList;
		private System.Windows.Forms.Button buttonCheckedAll;
		private System.Windows.Forms.Button buttonUnchecked;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button buttonDestRef;
		private System.Windows.Forms.TextBox destFolderName;
		private System.Windows.Forms.Button buttonCaution;
		/// <summary>
		/// Holds the shift added to every converted position. ConvertFile(IntPtr, ...) sets it per
		/// file from the sheet size divided by 20 (a cx of 4200 gives X 210), with the two values
		/// swapped for landscape sheets. Any part built before that call would use the previous
		/// file's value.
		/// </summary>
		private GrapeSystems.Core.Common.PointD _cordOffset = GrapeSystems.Core.Common.PointD.Empty;
		/// <summary>
		/// Folder the file list was built from. ConvertFile joins it with each list item's bare
		/// file name, so it has to stay in step with the list contents.
		/// </summary>
		private string _sourceFolder;
		/// <summary>
		/// Output folder. It follows the text box through destFolderName_TextChanged, so typed
		/// edits count, not only folders picked with the browse button.
		/// </summary>
		private string _destFolder;
		/// <summary>
		/// Set to true while code changes check states in bulk, so checkedFileList_ItemCheck does
		/// not update the buttons once per item. The caller updates the buttons once afterwards.
		/// </summary>
		private bool _noCheck;
		/// <summary>
		/// Cleared at the start of every conversion run. It is set to true when the overwrite
		/// dialog returns 2, and after that the later existing files in the same run are replaced
		/// without asking.
		/// </summary>
		private bool _overWiteOk;
		/// <summary>
		/// Address of the unmanaged buffer holding the current file's data. All reads use new
		/// IntPtr(_dataTop + offset). It is valid only while ConvertFile(string, ...) holds the
		/// buffer, which is freed in that method's finally block.
		/// </summary>
		private long _dataTop;
		/// <summary>
		/// Byte count of the buffer at _dataTop. IsInData tests every offset and length against it
		/// before any structure is read.
		/// </summary>
		private long _dataSize;

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only an explicit Dispose releases the components container. A finalizer pass skips
			// it and only calls the base class.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows フォーム デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
			this.buttonConvert = new System.Windows.Forms.Button();
			this.buttonOK = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.sourceFolderName = new System.Windows.Forms.Label();
			this.buttonSourceRef = new System.Windows.Forms.Button();
			this.checkedFileList = new System.Windows.Forms.CheckedListBox();
			this.buttonCheckedAll = new System.Windows.Forms.Button();
			this.buttonUnchecked = new System.Windows.Forms.Button();
			this.label2 = new System.Windows.Forms.Label();
			this.buttonDestRef = new System.Windows.Forms.Button();
			this.destFolderName = new System.Windows.Forms.TextBox();
			this.buttonCaution = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// buttonConvert
			// 
			this.buttonConvert.Location = new System.Drawing.Point(298, 331);
			this.buttonConvert.Name = "buttonConvert";
			this.buttonConvert.Size = new System.Drawing.Size(90, 23);
			this.buttonConvert.TabIndex = 0;
			this.buttonConvert.Text = "変換実行";
			this.buttonConvert.UseVisualStyleBackColor = true;
			this.buttonConvert.Click += new System.EventHandler(this.buttonConvert_Click);
			// 
			// buttonOK
			// 
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonOK.Location = new System.Drawing.Point(394, 331);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(90, 23);
			this.buttonOK.TabIndex = 0;
			this.buttonOK.Text = "閉じる";
			this.buttonOK.UseVisualStyleBackColor = true;
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(17, 18);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(76, 12);
			this.label1.TabIndex = 1;
			this.label1.Text = "変換元フォルダ";
			// 
			// sourceFolderName
			// 
			this.sourceFolderName.AutoEllipsis = true;
			this.sourceFolderName.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.sourceFolderName.Location = new System.Drawing.Point(103, 15);
			this.sourceFolderName.Name = "sourceFolderName";
			this.sourceFolderName.Size = new System.Drawing.Size(283, 18);
			this.sourceFolderName.TabIndex = 2;
			this.sourceFolderName.Text = "123456789012345678901234567890";
			this.sourceFolderName.UseMnemonic = false;
			// 
			// buttonSourceRef
			// 
			this.buttonSourceRef.Location = new System.Drawing.Point(394, 13);
			this.buttonSourceRef.Name = "buttonSourceRef";
			this.buttonSourceRef.Size = new System.Drawing.Size(90, 23);
			this.buttonSourceRef.TabIndex = 4;
			this.buttonSourceRef.Text = "参照";
			this.buttonSourceRef.UseVisualStyleBackColor = true;
			this.buttonSourceRef.Click += new System.EventHandler(this.buttonSourceRef_Click);
			// 
			// checkedFileList
			// 
			this.checkedFileList.FormattingEnabled = true;
			this.checkedFileList.Location = new System.Drawing.Point(21, 44);
			this.checkedFileList.Name = "checkedFileList";
			this.checkedFileList.Size = new System.Drawing.Size(365, 228);
			this.checkedFileList.Sorted = true;
			this.checkedFileList.TabIndex = 5;
			this.checkedFileList.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.checkedFileList_ItemCheck);
			// 
			// buttonCheckedAll
			// 
			this.buttonCheckedAll.Location = new System.Drawing.Point(394, 44);
			this.buttonCheckedAll.Name = "buttonCheckedAll";
			this.buttonCheckedAll.Size = new System.Drawing.Size(90, 23);
			this.buttonCheckedAll.TabIndex = 4;
			this.buttonCheckedAll.Text = "全て選択";
			this.buttonCheckedAll.UseVisualStyleBackColor = true;
			this.buttonCheckedAll.Click += new System.EventHandler(this.buttonCheckedAll_Click);
			// 
			// buttonUnchecked
			// 
			this.buttonUnchecked.Location = new System.Drawing.Point(394, 73);
			this.buttonUnchecked.Name = "buttonUnchecked";
			this.buttonUnchecked.Size = new System.Drawing.Size(90, 23);
			this.buttonUnchecked.TabIndex = 4;
			this.buttonUnchecked.Text = "選択解除";
			this.buttonUnchecked.UseVisualStyleBackColor = true;
			this.buttonUnchecked.Click += new System.EventHandler(this.buttonUnchecked_Click);
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(17, 293);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(82, 12);
			this.label2.TabIndex = 6;
			this.label2.Text = "変換先フォルダ：";
			// 
			// buttonDestRef
			// 
			this.buttonDestRef.Location = new System.Drawing.Point(394, 288);
			this.buttonDestRef.Name = "buttonDestRef";
			this.buttonDestRef.Size = new System.Drawing.Size(90, 23);
			this.buttonDestRef.TabIndex = 4;
			this.buttonDestRef.Text = "参照";
			this.buttonDestRef.UseVisualStyleBackColor = true;
			this.buttonDestRef.Click += new System.EventHandler(this.buttonDestRef_Click);
			// 
			// destFolderName
			// 
			this.destFolderName.Location = new System.Drawing.Point(103, 289);
			this.destFolderName.Name = "destFolderName";
			this.destFolderName.Size = new System.Drawing.Size(283, 19);
			this.destFolderName.TabIndex = 7;
			this.destFolderName.TextChanged += new System.EventHandler(this.destFolderName_TextChanged);
			// 
			// buttonCaution
			// 
			this.buttonCaution.Location = new System.Drawing.Point(21, 331);
			this.buttonCaution.Name = "buttonCaution";
			this.buttonCaution.Size = new System.Drawing.Size(90, 23);
			this.buttonCaution.TabIndex = 0;
			this.buttonCaution.Text = "ご注意";
			this.buttonCaution.UseVisualStyleBackColor = true;
			this.buttonCaution.Click += new System.EventHandler(this.buttonCaution_Click);
			// 
			// Form1
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.buttonOK;
			this.ClientSize = new System.Drawing.Size(498, 367);
			this.Controls.Add(this.destFolderName);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.checkedFileList);
			this.Controls.Add(this.buttonUnchecked);
			this.Controls.Add(this.buttonCheckedAll);
			this.Controls.Add(this.buttonDestRef);
			this.Controls.Add(this.buttonSourceRef);
			this.Controls.Add(this.sourceFolderName);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.buttonCaution);
			this.Controls.Add(this.buttonConvert);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Form1";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "ワイドぷりんとNEO P-styleファイルコンバータ";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// Builds the controls, restores the two folders from the registry, fills and checks the
		/// file list, sets the buttons, and then registers the drawing module. A destination folder
		/// that does not exist is kept here; it is offered for creation only when conversion
		/// starts.
		/// </summary>
		public Form1()
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();

			// 変換元フォルダ名を表示
			string str = (string)RegistryTool.GetProfileObject("Config", "SourceFolder", null);
			// A missing or empty registry value, or a saved folder that no longer exists, falls back to My Documents.
			if( string.IsNullOrEmpty( str ) || !System.IO.Directory.Exists( str ) )
			{
				str = Environment.GetFolderPath( Environment.SpecialFolder.MyDocuments );
			}
			// At this point the source folder is known to exist, so the GetFiles call below does
			// not run on a missing path.
			_sourceFolder = str;

			// 変換先フォルダ名を取得
			str = (string)RegistryTool.GetProfileObject("Config", "DestFolder", null);
			// Unlike the source folder, only a missing or empty value falls back. A saved
			// destination folder that no longer exists is kept, and CheckDestFolder offers to
			// create it later.
			if( string.IsNullOrEmpty( str ) )
			{
				str = Environment.GetFolderPath( Environment.SpecialFolder.MyDocuments );
			}
			_destFolder = str;
			// The label only shows the source path. The source can change only through the browse
			// dialog, which rebuilds the list.
			sourceFolderName.Text = _sourceFolder;
			// Setting the text raises TextChanged. That handler copies the same value into
			// _destFolder and re-evaluates the convert button during construction.
			destFolderName.Text = _destFolder;

			// ファイルリストを作成
			string[] files = System.IO.Directory.GetFiles( _sourceFolder, "*.Wpp", System.IO.SearchOption.TopDirectoryOnly );
			// Lists only the top level of the source folder. Subfolders are not searched.
			UpdateList(files);
			// Every file starts checked. CheckedAll raises _noCheck, so no per-item button updates
			// run here.
			CheckedAll();

			// ボタンを初期化
			UpdateButtonsState(-1,false);
			// An index of -1 matches no item, so both button updates read the current check states
			// without substituting a pending change.
			UpdateConvertButtonsState(-1,false);

			// NEO描画モジュールを登録
			GrapeSystems.Core.Drawing.Fx20.Drawing.Register();
		}

		/// <summary>
		/// Runs one conversion: it ensures the output folder exists, converts every checked file,
		/// reports how many were written, unchecks those, and refreshes the buttons.
		/// </summary>
		private void buttonConvert_Click(object sender, System.EventArgs e)
		{
			// Stops here when the destination is empty, when the user declines to create it, or
			// when creating it fails.
			if(!CheckDestFolder()){ return; }

			// 変換実行
			_overWiteOk = false;
			int[] converted;
			// On return, converted holds the list indices of the files that were saved, trimmed to
			// that count. Skipped and failed files are not in it, so they stay checked and can be
			// retried.
			Convert(out converted);
			// No message is shown when nothing was saved, for example when every file failed or
			// the run was aborted before the first save.
			if(converted.Length>0)
			{
				string s = converted.Length.ToString() + "個のP-style文書をNEO文書に変換しました。";
				MessageBox.Show(	s,
					Application.ProductName,
					MessageBoxButtons.OK, MessageBoxIcon.Information);
			}

			// 変換したファイルをアンチェック
			UncheckedFiles(converted);

			// ボタンを更新
			UpdateButtonsState(-1,false);
			// The convert button turns off when every converted file has been unchecked and none
			// is left checked.
			UpdateConvertButtonsState(-1,false);
		}

		/// <summary>
		/// Saves both folders to the registry and closes the form. The button is also the form's
		/// CancelButton, so Escape comes here too. Closing with the title-bar box does not pass
		/// through this handler, so the folders are not saved that way.
		/// </summary>
		private void buttonOK_Click(object sender, System.EventArgs e)
		{
			// Saves the source folder as it was last browsed, even if the list is now empty.
			RegistryTool.WriteProfileObject("Config", "SourceFolder", _sourceFolder);
			// Saves the destination as the text box holds it, including typed text that was never
			// checked for existence.
			RegistryTool.WriteProfileObject("Config", "DestFolder", _destFolder);

			// The button's DialogResult is Cancel, but this form closes itself explicitly.
			this.Close();
		}

		/// <summary>
		/// Lets the user pick a new source folder. On OK, the list is rebuilt and all files are
		/// checked again, so any earlier partial selection is lost.
		/// </summary>
		private void buttonSourceRef_Click(object sender, System.EventArgs e)
		{
			FolderBrowserDialog folderBrowserDlg = new FolderBrowserDialog();

			folderBrowserDlg.Description = "変換元ファイルのフォルダを選択";
			// Opens the browser at the current source folder.
			folderBrowserDlg.SelectedPath = _sourceFolder;
			// The new-folder button is hidden, because a newly created folder could hold no source
			// files.
			folderBrowserDlg.ShowNewFolderButton = false;

			// Nothing changes when the dialog is cancelled.
			if(folderBrowserDlg.ShowDialog() == DialogResult.OK)
			{
				// 新規フォルダに変更
				_sourceFolder = folderBrowserDlg.SelectedPath;
				// The list is cleared and refilled below, so any index saved from the old list
				// would point at different files.
				sourceFolderName.Text = _sourceFolder;

				// ファイルリストを作成
				string[] files = System.IO.Directory.GetFiles( _sourceFolder, "*.Wpp", System.IO.SearchOption.TopDirectoryOnly );
				// Same top-level *.Wpp scan as the constructor.
				UpdateList(files);
				// Every file in the new folder starts checked.
				CheckedAll();

				// ボタンを初期化
				UpdateButtonsState(-1,false);
				// Resets both buttons from the fresh list.
				UpdateConvertButtonsState(-1,false);
			}
		}

		/// <summary>
		/// Checks every item and then updates the buttons once.
		/// </summary>
		private void buttonCheckedAll_Click(object sender, System.EventArgs e)
		{
			// Runs with _noCheck raised, so no per-item button updates happen.
			CheckedAll();

			// ボタンを更新
			UpdateButtonsState(-1,false);
			// The convert button turns on only if the destination text is non-empty.
			UpdateConvertButtonsState(-1,false);
		}

		/// <summary>
		/// Unchecks every item and then updates the buttons once.
		/// </summary>
		private void buttonUnchecked_Click(object sender, System.EventArgs e)
		{
			// Runs with _noCheck raised, like CheckedAll.
			UncheckedAll();

			// ボタンを更新
			UpdateButtonsState(-1,false);
			// With nothing checked, the convert button turns off.
			UpdateConvertButtonsState(-1,false);
		}

		/// <summary>
		/// Lets the user pick an output folder. On OK, the text box is updated, and its TextChanged
		/// handler copies the value again and refreshes the convert button.
		/// </summary>
		private void buttonDestRef_Click(object sender, System.EventArgs e)
		{
			FolderBrowserDialog folderBrowserDlg = new FolderBrowserDialog();

			folderBrowserDlg.Description = "変換先フォルダを選択";
			folderBrowserDlg.SelectedPath = _destFolder;
			// The new-folder button is hidden, but CheckDestFolder can still create a typed folder
			// that does not exist.
			folderBrowserDlg.ShowNewFolderButton = false;

			// Nothing changes when the dialog is cancelled.
			if(folderBrowserDlg.ShowDialog() == DialogResult.OK)
			{
				// 新規フォルダに変更
				_destFolder = folderBrowserDlg.SelectedPath;
				destFolderName.Text = _destFolder;
			}
		}
  
		/// <summary>
		/// Shows the caution dialog modally. Nothing here depends on its result.
		/// </summary>
		private void buttonCaution_Click(object sender, System.EventArgs e)
		{
			CautionDialog dlg = new CautionDialog();
			dlg.ShowDialog();
		}

		/// <summary>
		/// ItemCheck is raised before the control stores the new state, so GetItemChecked still
		/// returns the old value. The index and new value are passed so both update methods can use
		/// the pending state for that one item.
		/// </summary>
		private void checkedFileList_ItemCheck(object sender, System.Windows.Forms.ItemCheckEventArgs e)
		{
			// Skipped during bulk changes. The bulk caller updates the buttons itself afterwards.
			if( _noCheck ){ return; }

			// ボタンを更新
			UpdateButtonsState(e.Index,e.NewValue==CheckState.Checked);
			// Example: if the only checked item is being unchecked, the substitution makes
			// canConvert false, even though GetItemChecked still reports it as checked.
			UpdateConvertButtonsState(e.Index,e.NewValue==CheckState.Checked);
		}

		/// <summary>
		/// Keeps _destFolder equal to whatever is typed, so a partly typed path is what
		/// CheckDestFolder and SaveFile use.
		/// </summary>
		private void destFolderName_TextChanged(object sender, System.EventArgs e)
		{
			// Copies the text on every keystroke. No existence check happens until conversion
			// starts.
			_destFolder = destFolderName.Text;

			// 変換ボタンの状態を初期化
			UpdateConvertButtonsState(-1,false);
		}

		//ファイル名で配列を受ける
		private void UpdateList( string[] files )
		{
			// Clears first, so an empty array leaves an empty list.
			checkedFileList.Items.Clear();

			// BeginUpdate and EndUpdate are used only when there is something to add.
			if( files.Length > 0 )
			{
				// Holds repainting until every name is added.
				checkedFileList.BeginUpdate();

				// The list is Sorted, so item indices follow sorted order, not the array order
				// from GetFiles.
				foreach (string file in files)
				{
					// Only the bare name is stored. ConvertFile rebuilds the full path from
					// _sourceFolder, so the list must not outlive a change of that folder.
					checkedFileList.Items.Add(System.IO.Path.GetFileName(file));
				}

				checkedFileList.EndUpdate();
			}
		}
		/// <summary>
		/// Sets every item to Checked while _noCheck mutes the ItemCheck handler.
		/// </summary>
		private void CheckedAll()
		{
			// Raised before the loop and cleared after it. An exception inside the loop would
			// leave it set.
			_noCheck = true;
			for(int i=0; i<checkedFileList.Items.Count; i++)
			{
				// Each call raises ItemCheck, which returns at once while _noCheck is set.
				checkedFileList.SetItemCheckState(i,CheckState.Checked);
			}
			// Cleared, so later user clicks update the buttons again.
			_noCheck = false;
		}
		/// <summary>
		/// Sets every item to Unchecked while _noCheck mutes the ItemCheck handler.
		/// </summary>
		private void UncheckedAll()
		{
			// Raised so the loop below does no per-item button work.
			_noCheck = true;
			for(int i=0; i<checkedFileList.Items.Count; i++)
			{
				// Each call raises ItemCheck, which returns at once while _noCheck is set.
				checkedFileList.SetItemCheckState(i,CheckState.Unchecked);
			}
			// Cleared, so later user clicks update the buttons again.
			_noCheck = false;
		}
		/// <summary>
		/// Unchecks exactly the items whose indices appear in indexs. It scans every item against
		/// every index, so an index outside the list is simply never matched.
		/// </summary>
		private void UncheckedFiles(int[] indexs)
		{
			// Raised so only the caller's single button update runs.
			_noCheck = true;
			for(int i=0; i < checkedFileList.Items.Count; i++)
			{
				for(int j=0; j<indexs.Length; j++)
				{
					// Example: with indexs = {1, 4}, items 1 and 4 are unchecked and all others
					// keep their state.
					if(i==indexs[j])
					{
						checkedFileList.SetItemCheckState(i,CheckState.Unchecked);
						// Stops scanning the index array once this item has been handled, so
						// duplicate indices do no extra work.
						break;
					}
				}
			}
			// Cleared after all matches.
			_noCheck = false;
		}
		//全解除、選択解除ボタンを更新
		private void UpdateButtonsState(int index, bool exChecked)
		{
			// Both buttons stay disabled for an empty list.
			bool canCheckedAll=false;
			bool canUnchecked=false;

			// The loop below records whether at least one item is checked and whether at least one
			// is unchecked.
			if(checkedFileList.Items.Count>0)
			{
				bool hasChecked=false;
				bool hasUnchecked=false;
				for(int i=0; i<checkedFileList.Items.Count; i++)
				{
					bool Checked = checkedFileList.GetItemChecked(i);
					// Replaces the stored state of the item being toggled with its pending state,
					// because the ItemCheck event arrives before the change.
					if(i==index){ Checked = exChecked; }
					if(Checked){ hasChecked=true; }
					else{ hasUnchecked=true; }
				}

				// Example: with three items where only item 0 is checked, both flags become true
				// and both buttons are enabled. With all three checked, only "uncheck" is enabled.
				if(hasChecked){ canUnchecked=true; }
				if(hasUnchecked){ canCheckedAll=true; }
			}

			// "Check all" is enabled only while some item is unchecked.
			buttonCheckedAll.Enabled = canCheckedAll;
			// "Uncheck" is enabled only while some item is checked.
			buttonUnchecked.Enabled = canUnchecked;
		}
		//変換ボタンを更新
		private void UpdateConvertButtonsState(int index, bool exChecked)
		{
			// Enables conversion only when the destination text is non-empty and at least one item
			// is, or is about to become, checked.
			bool canConvert=false;
			// Reads the text box directly rather than _destFolder. The two are kept equal by
			// destFolderName_TextChanged.
			if(!string.IsNullOrEmpty(this.destFolderName.Text) && 0<checkedFileList.Items.Count)
			{
				for(int i=0; i<checkedFileList.Items.Count; i++)
				{
					bool Checked = checkedFileList.GetItemChecked(i);
					// Same pending-state substitution as UpdateButtonsState.
					if(i==index){ Checked = exChecked; }
					if(Checked)
					{
						canConvert=true;
						// One checked item is enough, so the scan stops there.
						break;
					}
				}
			}
			// Written on every call, so it also turns the button off.
			buttonConvert.Enabled = canConvert;
		}
		//変換先フォルダ存在確認
		private bool CheckDestFolder()
		{
			// Returns true only when the folder already exists or was just created. An empty path
			// returns false without any message.
			bool b = false;

			// An empty path shows no message. It cannot normally arise, because the convert button
			// is disabled while the text is empty.
			if(!string.IsNullOrEmpty(_destFolder))
			{
				// 変換先のフォルダが存在しない場合
				if(!Directory.Exists(_destFolder))
				{
					// 作成の確認メッセージ
					if( DialogResult.Yes == MessageBox.Show(	"変換先のフォルダが存在しません。作成しますか？",
						Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Question ) )
					{
						// フォルダ作成
						try
						{
							// Creates the folder and any missing parent folders. A bad name, a
							// missing drive or a lack of permission throws, and the catch below
							// reports it and returns false.
							DirectoryInfo dirInfo = Directory.CreateDirectory( _destFolder );
							// The non-null test is the only success check. An exception skips it.
							if( dirInfo != null )
							{
								// 作成成功
								b = true;
							}
						}
						catch
						{
							//失敗
							MessageBox.Show(	"フォルダを作成できませんでした。変換先のドライブ、フォルダ名などを確認してください。",
								Application.ProductName,
								MessageBoxButtons.OK, MessageBoxIcon.Warning);
						}
					}
				}
				else
				{
					// 存在
					b = true;
				}
			}

			// Answering No to the create question also returns false, with no further message.
			return b;
		}

		//変換処理
		private void Convert( out int[] converted )
		{
			// DocumentFilesを作成
			SupportedFile[] def = new SupportedFile[1];
			// Registers the extension as the only document file type before any save. The
			// library's save call relies on this table, and it is set again on every run.
			def[0] = new SupportedFile(_documentBinaryExtension,0);
			// Assigns the library's static table, so the setting persists after the run.
			Files.DocumentFiles = def;

			// Document作成
			Document document = new Document();

			// 変換文書のインデックスいれる配列を作成
			converted = new int[this.checkedFileList.Items.Count];
			// Number of saved files. It becomes the final length of converted.
			int count = 0;

			// Form bounds captured to centre the progress dialog. The form is disabled so the user
			// cannot change the list or start another run while this loop pumps messages.
			System.Drawing.Rectangle rct1 = this.Bounds;
			this.Enabled = false;

			// 数数え直し
			int num = 0;
			// Counts the checked items so the progress bar's maximum matches the number of
			// PerformStep calls below.
			for(int j=0;j<this.checkedFileList.Items.Count;j++)
			{
				if( this.checkedFileList.GetItemChecked(j) ){ num++; }
			}

			// ダイアログリソース作成
			WaitingDialog waitingDlg = new WaitingDialog();
			waitingDlg.Owner = this;
			// Example: 5 checked items give a range of 0 to 5, one step per checked file, whether
			// that file was saved or not.
			waitingDlg.ProgressMax = num;
			waitingDlg.ProgressMin = 0;
			System.Drawing.Rectangle rct2 = waitingDlg.Bounds;
			// Centres the dialog over the form. Example: form X 100 and width 498, dialog width
			// 300: 100 + 249 - 150 = 199.
			waitingDlg.Location = new System.Drawing.Point(
				rct1.X + rct1.Width/2 - rct2.Width/2,
				rct1.Y + rct1.Height/2 - rct2.Height/2);
			// Modeless, so this method keeps running and checks IsAborting between files.
			waitingDlg.Show();

			// The finally block trims the result array and restores the form, even if a conversion
			// throws.
			try
			{
				int ret;
				// Walks every item by index. The indices stored in converted refer to this list's
				// current order.
				for(int i=0; i<this.checkedFileList.Items.Count; i++)
				{
					// 中断したら抜ける
					if(waitingDlg.IsAborting)
					{
						break;
					}

					// チェックされた文書は
					if(this.checkedFileList.GetItemChecked(i))
					{
						// Shows the current file name in the progress dialog.
						waitingDlg.FileName = "「"+(string)this.checkedFileList.Items[i]+"」";
						// Lets the dialog repaint and handle an abort click, because this loop
						// runs on the UI thread.
						Application.DoEvents();
						// Return codes: 0 saved, 1 declined in the overwrite dialog, 3 abort
						// requested in that dialog, 4 read, parse or save failure. Any other code
						// is skipped in the same way as 1 and 4.
						ret = ConvertFile( (string)this.checkedFileList.Items[i], document );

						// Only code 0 is recorded, so UncheckedFiles later unchecks just the saved
						// files.
						if(ret==0)
						{
							// 変換文書のインデックスを格納
							converted[count++] = i;
						}
						else if(ret==3)
						{
							// 上書き確認ダイアログで「中止」を選択
							MessageBox.Show( "変換を中止しました。", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information );
							// Leaves the loop without a progress step. The finally block still
							// trims the array.
							break;
						}

						// Counts every checked file that was processed, whether it succeeded or
						// failed.
						waitingDlg.PerformStep();
					}
				}
			}
			finally
			{
				// 変換文書の配列数を調整
				System.Array.Resize<int>(ref converted, count);

				// Checks the dialog's own result to tell an aborted run from a finished one. An
				// abort chosen in the overwrite dialog does not set this result, so that case
				// shows the finished text.
				if(waitingDlg.DialogResult == DialogResult.Abort)
				{
					// 中断
					waitingDlg.FileName = "変換を中断しました。";
				}
				else
				{
					// Final status text, shown briefly before the dialog closes.
					waitingDlg.FileName = "変換を完了しました。";
				}
				// Lets the status text paint before the short pause.
				Application.DoEvents();
				// Keeps the final status visible for about 100 ms.
				System.Threading.Thread.Sleep( 100 );
				// Brings the form back to the front before its modeless dialog closes.
				Activate();
				// Closing happens here whatever the outcome.
				waitingDlg.Close();
				// Re-enabled last, so the form stays locked until the dialog is gone.
				this.Enabled = true;
			}
		}

		//文書を読んで保存する
		private int ConvertFile( string fileName, Document document )
		{
			// ページクリア
			document.Pages.Clear();

			// ページ挿入
			Page page = new Page(false);
			// The page takes the source file name, and the page is inserted as the document's only
			// page.
			page.Name = fileName;
			// Pages.Clear above removes the previous file's page, so the shared Document never
			// carries parts from one file into the next.
			document.Pages.Insert(0, page);

			// 読み元フォルダをフルパスに
			string pathName = _sourceFolder + System.IO.Path.DirectorySeparatorChar;
			pathName += fileName;

			// Stays false unless the data is read completely and parsed without failure.
			bool result = false;

			// P-style文書を読み込む
			int ret = 0;
			// First call with size 0 and a null pointer: a positive result is the buffer size
			// needed. Zero or a negative value means the file could not be read, and the method
			// returns 4.
			ret = Win32.GetPstyleData(	pathName, 0, IntPtr.Zero );

			if( ret > 0 )
			{
				// データを受け取る準備
				int size = ret;
				// Unmanaged buffer of the reported size. Every part reader addresses it through
				// _dataTop, so it must stay alive until ConvertFile(IntPtr, ...) returns.
				IntPtr ptrData = System.Runtime.InteropServices.Marshal.AllocHGlobal(size);
				// The finally block frees the buffer even if parsing throws. After that, _dataTop
				// points at released memory.
				try
				{
					// データを読み込む
					int dataSize = Win32.GetPstyleData(	pathName, size, ptrData );

					// The second call must fill exactly the reported size. Any other count leaves
					// result false and the file counts as failed.
					if(size==dataSize)
					{
						// 変換
						result = ConvertFile(	ptrData, dataSize, fileName, page );
					}
				}
				finally
				{
					// メモリ解放
					System.Runtime.InteropServices.Marshal.FreeHGlobal(ptrData);
				}
			}

			// 変換できなかった場合はエラー(4)
			int mode = 4;
			// Saving is attempted only after a full, successful parse. Otherwise the method
			// returns 4 without touching the destination.
			if( result )
			{
				// 文書の保存
				mode = SaveFile( fileName, document );
			}

			// Returns 4, or SaveFile's code: 0, 1, 3, or 4 when the library save fails.
			return mode;
		}

		//メモリから変換する
		private bool ConvertFile( IntPtr lpData, int dataSize, string fileName, Page page )
		{
			// Both fields are set before any read, because IsInData and every Make… method use
			// them.
			_dataTop = lpData.ToInt64();
			_dataSize = dataSize;

			// The buffer must hold at least one sheet header. A shorter buffer fails the file.
			if( !IsInData( 0, System.Runtime.InteropServices.Marshal.SizeOf(typeof(Win32.SheetData)) ) )
			{
				return false;
			}

			// シートデータを取得
			Win32.SheetData sheetData = (Win32.SheetData)System.Runtime.InteropServices.Marshal.PtrToStructure(
				lpData,typeof(Win32.SheetData));
			// The block count starts right after the sheet header.
			long offset = System.Runtime.InteropServices.Marshal.SizeOf(sheetData);

			// Paper size and orientation go onto the page before any part is made.
			MakeFormData( sheetData, page );

			// シートの大きさ分オフセットする
			double w = sheetData.SheetBase.cx / 20.0;
			double h = sheetData.SheetBase.cy / 20.0;

			// 横向きの場合は入れ替える
			double dw;
			// Any non-zero Orientation swaps the two values, so landscape shifts X by half the
			// height.
			if( sheetData.Orientation != 0 )
			{
				dw = w;
				w = h;
				h = dw;
			}

			// 座標オフセット
			_cordOffset = new PointD(w, h);

			// パーツを作成する
			PartsCollection partsList = page.PartsList;
			// A false result fails the whole file, and nothing is saved.
			bool result = ConvertBlocks(offset, partsList);

			return result;
		}

		//文書のパーツを作成する
		private bool ConvertBlocks( long dataOffset, PartsCollection partsList )
		{
			// Starts as success. Only an out-of-range header, a non-positive block size, or a
			// failed image, metafile or group makes it false.
			bool result = true;

			// ブロック数を取得
			if( !IsInData( dataOffset, 4 ) )
			{
				// Fewer than 4 bytes left means there is no count to read.
				return false;
			}
			// A zero or negative count runs no blocks and returns true, so the page stays empty
			// but is still saved.
			int blocks = System.Runtime.InteropServices.Marshal.ReadInt32( new IntPtr(_dataTop + dataOffset) );
			// The first block header starts right after the 4-byte count.
			dataOffset += 4;

			// ブロック数ぶん繰り返す
			for( int i=0; i<blocks; i++ )
			{
				// Each block header must fit in the buffer, or the file fails.
				if( !IsInData( dataOffset, System.Runtime.InteropServices.Marshal.SizeOf(typeof(Win32.DataBlock)) ) )
				{
					result = false;
					break;
				}

				// データブロック
				Win32.DataBlock dataBlock = (Win32.DataBlock)System.Runtime.InteropServices.Marshal.PtrToStructure(
						new IntPtr(_dataTop + dataOffset), typeof(Win32.DataBlock));
				// A size of zero or less would not move past this block, so the file counts as damaged.
				if( dataBlock.DataSize <= 0 )
				{
					result = false;
					break;
				}

				// パーツのデータを取得する
				long offset = dataOffset + System.Runtime.InteropServices.Marshal.SizeOf(dataBlock);

				// Unlisted kinds are skipped without failing. Figures and text return nothing, so
				// an out-of-range figure or text block is dropped quietly. Image, metafile and
				// group blocks report failure, and that fails the file.
				switch( (Win32.DataKnd)dataBlock.DataKind )
				{
					case Win32.DataKnd.Data_FigRect: // 長方形オブジェクト
						MakeFigRectParts(offset, partsList);
						break;
					case Win32.DataKnd.Data_FigFree: // フリーオブジェクト
						MakeFigFreeParts(offset, partsList);
						break;
					case Win32.DataKnd.Data_FigPoly: // 多角形オブジェクト
						MakeFigPolyParts(offset, partsList);
						break;
					case Win32.DataKnd.Data_Text: // テキストオブジェクト
						MakeTextParts(offset, partsList);
						break;
					case Win32.DataKnd.Data_Typal: // タイプアラインオブジェクト
						MakeTypalParts(offset, partsList);
						break;
					case Win32.DataKnd.Data_Image: // イメージオブジェクト
						// A false result here breaks no loop. Later blocks still run, but the file
						// still ends as failed.
						result = MakeImageParts(offset, partsList);
						break;
					case Win32.DataKnd.Data_Wmf: // WMFオブジェクト
						result = MakeWmfParts(offset, partsList);
						break;
					case Win32.DataKnd.Data_Group: // グループオブジェクト
						result = MakeGroupParts(offset, partsList);
						break;
				}

				// 次のブロックまでオフセット
				dataOffset += dataBlock.DataSize;
			}

			// Group blocks use this same method for their children, so a failure inside a group
			// comes back through MakeGroupParts.
			return result;
		}

		//指定範囲が読み込んだデータ内にあるかどうかを判定する
		private bool IsInData( long offset, long size )
		{
			// Compares offset with _dataSize - size instead of adding offset and size. Negative
			// offsets or sizes are rejected. Example: with 100 bytes, offset 96 and size 4 pass
			// (96 ≤ 96); size 5 fails.
			return offset >= 0 && size >= 0 && offset <= _dataSize - size;
		}

		//ファイルを保存する
		private int SaveFile( string fileName, Document document )
		{
			//　パスを決める
			string pathName = _destFolder + System.IO.Path.DirectorySeparatorChar;
			pathName += fileName;
			// Example: "plan.Wpp" becomes "plan.WPB".
			pathName = System.IO.Path.ChangeExtension(pathName, _documentBinaryExtension);

			// ファイルパス設定
			document.PathName = pathName;
			// Bare name with the new extension.
			document.Name = System.IO.Path.GetFileName(pathName);

			//文書が存在したら
			int mode;
			// The question is skipped once "overwrite all" was chosen in this run. Files that do
			// not exist yet are saved without asking.
			if( !_overWiteOk && System.IO.File.Exists(pathName) )
			{
				CheckOverWriteDialog dlg =new CheckOverWriteDialog();
				// Passes the source file name, not the output path, to the dialog.
				dlg.Update( fileName );
				dlg.ShowDialog();
				// Codes from the dialog: 1 or 3 return at once without saving, 2 sets the run-wide
				// overwrite flag and saves, and any other value saves this one file.
				mode=dlg.Mode;
				// The dialog is created once per question and disposed here.
				dlg.Dispose();
				if(mode==1 || mode==3) // キャンセル(Cancel) または 中止(Abort)
				{
					// Convert treats 3 as "stop the run" and 1 as "skip this file".
					return mode;
				}
				else if( mode==2 )
				{
					// Stays true until the next run resets it.
					_overWiteOk = true;
				}
			}

			// 保存
			bool successd = GrapeSystems.Documents.Files.SaveDocumentFile(pathName,document);
			// A failed save shows no message. Convert just leaves the file checked.
			if( !successd ){ return 4; } // エラー（メッセージは出さない）
			// Only this path lets Convert record the index as saved.
			return 0; // 完了
		}

		//文書設定データを取得する
		private void MakeFormData( Win32.SheetData sheetData, Page page )
		{
			// Fills the page's form data from the sheet header: paper name, size and orientation.
			FormData formData = page.FormData;

			// Starts from the library's default paper and then overrides its fields.
			Paper paper = Paper.DefaultPaper;
			// Type 0 or any type above 13 is labelled as user-defined. Types 1 to 13 keep the
			// default paper's group and company names.
			if ( (sheetData.SheetType == 0) // シートタイプが「指定なし」
				|| (sheetData.SheetType > 13) ) // またはユーザー定義型
			{
				// ユーザー定義を定義する
				paper.GroupName = "ユーザー";
				paper.CompanyName = "(任意)";
			}
			// The sheet name is always copied.
			paper.ProductName = sheetData.SheetName;
			// Divided by 10 here but by 20 for _cordOffset. Example: cx 4200 gives a 420-wide
			// paper and a 210 shift.
			paper.Width = sheetData.SheetBase.cx / 10.0;
			// Height follows the same rule as the width.
			paper.Height = sheetData.SheetBase.cy / 10.0;
			// The updated paper is written back to the form data.
			formData.Paper = paper;

			// Any non-zero Orientation means landscape. The paper width and height are not swapped
			// here.
			formData.Landscape = (sheetData.Orientation == 0) ? false : true;
		}

		//矩形オブジェクトを作成する
		private void MakeFigRectParts( long offset, PartsCollection partsList )
		{
			// 矩形オブジェクトのデータを取得する
			if( !IsInData( offset, System.Runtime.InteropServices.Marshal.SizeOf(typeof(Win32.RectObjData)) ) ){ return; }
			// The record starts right at the block's part data. If it does not fit, the block is
			// skipped without failing the file.
			Win32.RectObjData objData = (Win32.RectObjData)System.Runtime.InteropServices.Marshal.PtrToStructure(
				new IntPtr(_dataTop + offset),	typeof(Win32.RectObjData));

			// 矩形オブジェクトの基本情報
			double rotationAngle = 0;
			// Filled in by MakeFigRectBaseData.
			FlipType flipType = FlipType.None;
			// Bounds come from RegularPosition, and rotation and flip come from ObjBase.
			RectD bounds = MakeFigRectBaseData(objData.ObjBase, objData.ObjRect, out rotationAngle, out flipType );
			// Locked zero means the part can be edited.
			bool editable = IsEditable( objData.ObjBase );

			// A shape value not listed below adds no part.
			switch( (Win32.RectShape)objData.ObjRect.RectShape )
			{
				// 直線
				case Win32.RectShape.line:
				{
					// A straight line made as a two-point figure.
					GrapeSystems.Core.Parts.Figures.Line parts = new GrapeSystems.Core.Parts.Figures.Line();
					// Base data is applied before the points are added.
					SetFigBaseData(parts, bounds, rotationAngle, flipType, editable);

					// 制御点作成
					PointD p2 = new PointD(bounds.X + bounds.Width,bounds.Y + bounds.Height);
					// Runs from the top-left to the bottom-right of the bounds. Example: bounds X
					// 10, Y 20, W 30, H 40 give (10,20) to (40,60).
					parts.Points.Add(bounds.Location);
					parts.Points.Add(p2);

					// Open figure: round line caps and no fill.
					SetFigPenFillProperty(parts, objData.FigDeco, false);

					// パーツを登録
					partsList.Add(parts);
					// The part is added to the list.
					break;
				}

				// 長方形
				case Win32.RectShape.rectangle:
				{
					// Plain rectangle with no corner radius.
					GrapeSystems.Core.Parts.Figures.Rectangle parts = new GrapeSystems.Core.Parts.Figures.Rectangle();
					SetFigBaseData(parts, bounds, rotationAngle, flipType, editable);
	
					// Closed, so the pen and the fill are both applied.
					SetFigPenFillProperty(parts, objData.FigDeco, true);

					// パーツを登録
					partsList.Add(parts);
					// The part is added to the list.
					break;
				}

				// 四角形
				case Win32.RectShape.roundRectangle:
				{
					// Same part type as the plain rectangle, but with corner radii.
					GrapeSystems.Core.Parts.Figures.Rectangle parts = new GrapeSystems.Core.Parts.Figures.Rectangle();
					SetFigBaseData(parts, bounds, rotationAngle, flipType, editable);

					// 半径を計算
					parts.RadiusX = objData.FigDeco.Fill.Roundness.x;
					parts.RadiusY = objData.FigDeco.Fill.Roundness.y;

					// Closed, so the pen and the fill are both applied.
					SetFigPenFillProperty(parts, objData.FigDeco, true);

					// パーツを登録
					partsList.Add(parts);
					// The part is added to the list.
					break;
				}

				// 正多角形
				case Win32.RectShape.regpoly:
				{
					// Regular polygon or star inside the bounds.
					GrapeSystems.Core.Parts.Figures.Polygon polygon = new GrapeSystems.Core.Parts.Figures.Polygon();
					// Base data is applied first.
					SetFigBaseData(polygon, bounds, rotationAngle, flipType, editable);

					// 形状データ
					polygon.Shape = objData.FigDeco.Shape.PolyType==0 ? GrapeSystems.Core.Parts.Figures.PolygonShape.Star :GrapeSystems.Core.Parts.Figures.PolygonShape.Regular;

					// 角数
					polygon.Corner = objData.FigDeco.Shape.PolyNum;

					// 長径短径比
					polygon.Ratio = objData.FigDeco.Shape.PolyRatio;

					// Closed, so the pen and the fill are both applied.
					SetFigPenFillProperty(polygon, objData.FigDeco, true);

					// パーツを登録
					partsList.Add(polygon);
					// The part is added to the list.
					break;
				}

				// 楕円
				case Win32.RectShape.ellipse:
				{
					// Ellipse inside the bounds.
					GrapeSystems.Core.Parts.Figures.Ellipse parts = new GrapeSystems.Core.Parts.Figures.Ellipse();
					SetFigBaseData(parts, bounds, rotationAngle, flipType, editable);

					// Closed, so the pen and the fill are both applied.
					SetFigPenFillProperty(parts, objData.FigDeco, true);

					// パーツを登録
					partsList.Add(parts);
					// The part is added to the list.
					break;
				}

				// 円弧、扇型、弓型
				case Win32.RectShape.pie: case Win32.RectShape.chord: case Win32.RectShape.arc:
				{
					// All three arc-family shapes become one Arc part. The ArcType field, not the
					// RectShape case, chooses Pie, Chord or Arc.
					GrapeSystems.Core.Parts.Figures.Arc parts = new GrapeSystems.Core.Parts.Figures.Arc();
					SetFigBaseData(parts, bounds, rotationAngle, flipType, editable);

					// 形状データ
					switch( objData.FigDeco.Shape.ArcType )
					{
						case 0:
							// Pie shape.
							parts.Shape = GrapeSystems.Core.Parts.Figures.ArcShape.Pie;
							break;

						case 1:
							// Chord shape.
							parts.Shape = GrapeSystems.Core.Parts.Figures.ArcShape.Chord;
							break;

						case 2:
							// Open arc shape.
							parts.Shape = GrapeSystems.Core.Parts.Figures.ArcShape.Arc;
							break;
					}
					// Closed is false only for Arc, and only closed shapes receive a fill below.
					// An ArcType outside 0 to 2 leaves the Arc's default Shape.
					parts.Closed = ( parts.Shape != GrapeSystems.Core.Parts.Figures.ArcShape.Arc );

					// 開始角、終了角
					parts.StartAngle = CalcArcAngle(objData.ObjRect.RegularPosition, objData.ObjRect.Arcstart );
					// Both angles come from positions scaled against the same rectangle. See
					// CalcArcAngle.
					parts.EndAngle = CalcArcAngle(objData.ObjRect.RegularPosition, objData.ObjRect.Arcend );

					// 時計回り
					parts.IsClockwise = false;

					// Only a closed shape gets a fill. An open arc gets round line caps.
					SetFigPenFillProperty(parts, objData.FigDeco, parts.Closed);

					// パーツを登録
					partsList.Add(parts);
					// The part is added to the list.
					break;
				}
			}
		}

		//フリーオブジェクトを作成する
		private void MakeFigFreeParts( long offset, PartsCollection partsList )
		{
			// フリーオブジェクトのデータを取得する
			if( !IsInData( offset, System.Runtime.InteropServices.Marshal.SizeOf(typeof(Win32.FreeObjData)) ) ){ return; }
			// The fixed-size record comes first. The point array follows right after it.
			Win32.FreeObjData objData = (Win32.FreeObjData)System.Runtime.InteropServices.Marshal.PtrToStructure(
					new IntPtr( _dataTop + offset ), typeof(Win32.FreeObjData));
			// The point array starts here.
			offset += System.Runtime.InteropServices.Marshal.SizeOf(objData);
			// Multiplied as a long so a large count cannot overflow. A negative count gives a
			// negative size, which IsInData rejects.
			if( !IsInData( offset, (long)objData.ObjPoints.Points * System.Runtime.InteropServices.Marshal.SizeOf(typeof(Win32.Point)) ) ){ return; }

			// 制御点データを作成
			System.Drawing.Point[] pPoints = new System.Drawing.Point[objData.ObjPoints.Points];
			// Reused on each pass. Each read replaces it with a new value.
			Win32.Point point = new Win32.Point();
			for( int i=0; i<objData.ObjPoints.Points; i++ )
			{
				// Reads one point at the running offset.
				point = (Win32.Point)System.Runtime.InteropServices.Marshal.PtrToStructure(
					new IntPtr(_dataTop + offset), typeof(Win32.Point));
				pPoints[i].X = point.x;
				pPoints[i].Y = point.y;
				// Example: 3 points of 8 bytes each move the offset forward by 24 in total.
				offset += System.Runtime.InteropServices.Marshal.SizeOf(point);
			}

			// Free shapes become a polyline whose Closed flag is set below.
			PolyLine parts = new PolyLine();

			// フリーオブジェクトの基本情報
			double rotationAngle = 0;
			// Rotation is fixed at 0 and flip at None here. MakeAngleFlipData is not consulted for
			// free shapes.
			FlipType flipType = FlipType.None;
			// Bounds come from ObjBase.Position, not from a RegularPosition.
			RectD bounds = MakeFreeBaseData(objData.ObjBase);
			// Locked zero means the part can be edited.
			SetFigBaseData(parts, bounds, rotationAngle, flipType, IsEditable( objData.ObjBase ));

			// 制御点
			for( int i=0; i<objData.ObjPoints.Points; i++ )
			{
				// Example: a stored point (1000, 500) with an offset of (210, 148.5) becomes (310,
				// 198.5).
				PointD p = new PointD(pPoints[i].X / 10.0, pPoints[i].Y / 10.0 );
				// The same shift as every other part.
				p.Offset( _cordOffset );
				// Points are added in stored order.
				parts.Points.Add(p);
			}

			// 閉曲線
			parts.Closed = ( objData.FigDeco.Shape.fClose==0 ) ? false : true;

			// A fill is applied only when fClose is non-zero.
			SetFigPenFillProperty(parts, objData.FigDeco, parts.Closed);

			// パーツを登録
			partsList.Add(parts);
		}

		//多角形オブジェクトを作成する
		private void MakeFigPolyParts( long offset, PartsCollection partsList )
		{
			// 多角形オブジェクトのデータを取得する
			if( !IsInData( offset, System.Runtime.InteropServices.Marshal.SizeOf(typeof(Win32.PolyObjData)) ) ){ return; }
			// Same layout as free shapes: a fixed record followed by a point array.
			Win32.PolyObjData objData = (Win32.PolyObjData)System.Runtime.InteropServices.Marshal.PtrToStructure(
					new IntPtr( _dataTop + offset ),typeof(Win32.PolyObjData));
			// The point array starts here.
			offset += System.Runtime.InteropServices.Marshal.SizeOf(objData);
			// A long multiply and a negative-count rejection, as in MakeFigFreeParts.
			if( !IsInData( offset, (long)objData.ObjPoints.Points * System.Runtime.InteropServices.Marshal.SizeOf(typeof(Win32.Point)) ) ){ return; }

			// 制御点データを作成
			System.Drawing.Point[] pPoints = new System.Drawing.Point[objData.ObjPoints.Points];
			// Reused on each pass. Each read replaces it with a new value.
			Win32.Point point = new Win32.Point();
			for( int i=0; i<objData.ObjPoints.Points; i++ )
			{
				point = (Win32.Point)System.Runtime.InteropServices.Marshal.PtrToStructure(
					new IntPtr(_dataTop + offset), typeof(Win32.Point));
				pPoints[i].X = point.x;
				pPoints[i].Y = point.y;
				// Advances by one point record.
				offset += System.Runtime.InteropServices.Marshal.SizeOf(point);
			}

			// Polygons also become a polyline. Only the record type differs from free shapes.
			PolyLine parts = new PolyLine();
  
			// 多角形オブジェクトの基本情報
			double rotationAngle = 0;
			// Rotation is fixed at 0 and flip at None, as in MakeFigFreeParts.
			FlipType flipType = FlipType.None;
			// Bounds come from ObjBase.Position.
			RectD bounds = MakeFreeBaseData(objData.ObjBase);
			SetFigBaseData(parts, bounds, rotationAngle, flipType, IsEditable( objData.ObjBase ));
    
			// 制御点
			for( int i=0; i<objData.ObjPoints.Points; i++ )
			{
				// Points are divided by 10 and shifted by _cordOffset.
				PointD p = new PointD(pPoints[i].X / 10.0, pPoints[i].Y / 10.0 );
				p.Offset( _cordOffset );
				parts.Points.Add(p);
			}

			// 閉曲線
			parts.Closed = ( objData.FigDeco.Shape.fClose==0 ) ? false : true;

			// A fill is applied only when fClose is non-zero.
			SetFigPenFillProperty(parts, objData.FigDeco, parts.Closed);

			// パーツを登録
			partsList.Add(parts);
		}

		//テキストを作成する
		private void MakeTextParts( long offset, PartsCollection partsList )
		{
			// テキストオブジェクトのデータを取得する
			if( !IsInData( offset, System.Runtime.InteropServices.Marshal.SizeOf(typeof(Win32.TextObjData)) ) ){ return; }
			// A text block that does not fit is skipped without failing the file.
			Win32.TextObjData textObjData = (Win32.TextObjData)System.Runtime.InteropServices.Marshal.PtrToStructure(
				new IntPtr(_dataTop + offset),typeof(Win32.TextObjData));

			// テキストオブジェクトを作成
			GrapeSystems.Pstyle.Parts.Text.TextBase parts = new GrapeSystems.Pstyle.Parts.Text.TextBase();

			// テキスト変換
			TextText text = new TextText();
			// The text is taken as stored, then its line ends are normalised below.
			text.Text = textObjData.TextEdit.Text;

			// 改行コードを0x0Dから0x0D0Aに変更する
			string replace = "\r\n";
			// Intermediate form used by the two-step replace that follows.
			string replaceTo = "\r";
			// Collapsing CRLF to CR first and then expanding every CR keeps existing pairs from
			// becoming CR LF LF. "a\rb\r\nc" becomes "a\r\nb\r\nc".
			string str = text.Text.Replace(replace, replaceTo);
			// Every line end is now CR LF.
			text.Text = str.Replace( replaceTo, replace );

			// フォント
			TextFont font = parts.Font;
			// フォント属性（フォント情報１）
			// フォント名
			font.SetFontName(textObjData.FontName);

			// サイズ
			font.Size = textObjData.TextEdit.StyleTbl.Font.Height / 10.0;

			// スタイル
			font.Style = GrapeSystems.Core.Common.FontStyle.Regular;

			// 太字
			if( (textObjData.TextEdit.StyleTbl.Font.Flags & 0x0001) != 0 )
			{
				// Flag bit 1 adds bold, bit 2 italic, bit 4 underline. The bits combine.
				font.Style |= GrapeSystems.Core.Common.FontStyle.Bold;
			}

			// 斜体
			if( (textObjData.TextEdit.StyleTbl.Font.Flags & 0x0002) != 0 )
			{
				// Italic bit.
				font.Style |= GrapeSystems.Core.Common.FontStyle.Italic;
			}

			// アンダーライン
			if( (textObjData.TextEdit.StyleTbl.Font.Flags & 0x0004) != 0 )
			{
				// Underline bit.
				font.Style |= GrapeSystems.Core.Common.FontStyle.Underline;
			}

			// 横方向拡大率
			double dX = (double)textObjData.TextEdit.StyleTbl.Font.Width / textObjData.TextEdit.StyleTbl.Font.Height;
			// Horizontal stretch is the font width as a percentage of its height. Example: width
			// 80 and height 100 give 80.
			font.StretchX = dX * 100;

			// 縦方向拡大率
			font.StretchY = 100.0;

			// ペン
			GrapeSystems.Core.Common.Pen pen = font.Stroke;
			// 色
			GrapeSystems.Core.Common.Color color = Colors.Transparent;
			// The outline colour is used only when the outline flag is set. Otherwise the stroke
			// stays transparent.
			if( textObjData.TextEdit.StyleTbl.Deco.fOutLine != 0 )
			{
				int colorInt = (int)textObjData.TextEdit.StyleTbl.Deco.OtlColor.col;
				// Byte order is handled by ColorFromInt.
				color = ColorFromInt( colorInt );
			}
			pen.Brush = new GrapeSystems.Core.Common.SolidBrush(color);

			// 線幅
			double width = 0.0;
			if( textObjData.TextEdit.StyleTbl.Deco.fOutLine != 0 )
			{
				// Below 1 becomes 1 and ends as 0.1. Values 1 to 5 are multiplied by 10 and
				// divided back, so 3 stays 3.0. Above 5 uses OtlWidthValue divided by 10, so 25
				// becomes 2.5.
				width = textObjData.TextEdit.StyleTbl.Deco.OtlWidth;
				if( width < 1 )
				{
					width = 1.0;
				}
				else if( width > 5 )
				{
					width = textObjData.TextEdit.StyleTbl.Deco.OtlWidthValue;
				}
				else
				{
					width *= 10.0;
				}
				// Without the outline flag, the pen keeps the width it already had.
				pen.Width = width / 10.0;
			}

			// 線始点
			pen.StartCap = LineCap.Round;

			// 線終点
			pen.EndCap = LineCap.Round;

			// 線結合点
			pen.LineJoin = LineJoin.MiterClipped;
			// The changed pen is written back to the font.
			font.Stroke = pen;

			// 塗りつぶし
			GrapeSystems.Core.Common.Brush fill = font.Fill;
			// A FillStyle is built from the text decoration so the shared brush helpers can be
			// reused. Roundness is zeroed because those helpers do not read it.
			Win32.FillStyle fillStyle = new Win32.FillStyle();
			fillStyle.Mode = textObjData.TextEdit.StyleTbl.Deco.Mode;
			fillStyle.Hatch = textObjData.TextEdit.StyleTbl.Deco.Hatch;
			fillStyle.Grad = textObjData.TextEdit.StyleTbl.Deco.Grad;
			fillStyle.FaceColor = textObjData.TextEdit.StyleTbl.Deco.FaceColor;
			fillStyle.BackColor = textObjData.TextEdit.StyleTbl.Deco.BackColor;
			fillStyle.Roundness = new Win32.Point();
			// Modes 0 and 1 give a solid brush, mode 2 a hatch with colours not swapped, and any
			// other mode a gradient.
			if( fillStyle.Mode == 0 || fillStyle.Mode == 1 )
			{
				fill = MakeSolidBrush(fillStyle);
			}
			else if( fillStyle.Mode == 2 )
			{
				// Passes false, so the face colour is the foreground. Figures pass true and swap
				// the colours.
				fill = MakeHatchBrush(fillStyle, false);
			}
			else
			{
				fill = MakeGradBrush(fillStyle);
			}
			// The chosen brush becomes the text fill.
			font.Fill = fill;

			// テキストフレーム
			GrapeSystems.Core.Common.TextFrame frame = parts.Frame;
			// 方向
			frame.Direction = (textObjData.TextFrame.Direction == 1) ? GrapeSystems.Core.Common.TextDirection.Horizontal : GrapeSystems.Core.Common.TextDirection.Vertical;

			// 整列
			GrapeSystems.Core.Common.TextAlignment textAlignment=GrapeSystems.Core.Common.TextAlignment.Leading;
			// Values 0 to 3 map in order. Any other value keeps Leading.
			switch( textObjData.TextFrame.Align )
			{
				case 0: textAlignment = GrapeSystems.Core.Common.TextAlignment.Leading; break;
				case 1: textAlignment = GrapeSystems.Core.Common.TextAlignment.Center; break;
				case 2: textAlignment = GrapeSystems.Core.Common.TextAlignment.Trailing; break;
				case 3: textAlignment = GrapeSystems.Core.Common.TextAlignment.Fit; break;
			}
			frame.TextAlignment = textAlignment;
			// Lines always start at the near edge.
			frame.LineAlignment = GrapeSystems.Core.Common.LineAlignment.Near;

			// 文字送り
			frame.CharacterSpacing = font.Size * textObjData.TextFrame.ColumnSpacing / 100.0;

			// 行送り
			frame.LineSpacing = font.Size * textObjData.TextFrame.LineSpacing / 100.0;

			// 影
			GrapeSystems.Core.Common.TextShadow shadow = parts.Shadow;
			// The shadow is set up only when its flag is non-zero. Otherwise it keeps its
			// defaults.
			if( textObjData.TextEdit.StyleTbl.Shadow.Shadow != 0 )
			{
				shadow.Type = GrapeSystems.Core.Common.TextShadowType.Text;
				// 影の水平オフセット
				double x = font.Size * textObjData.TextEdit.StyleTbl.Shadow.HorOffset / 100.0;
				// Offsets are percentages of the font size, clamped to ±1000. Example: size 12 and
				// HorOffset 50 give 6.
				if( x < -1000 ){ x = -1000; }
				if( x > 1000 ){ x = 1000; }
				shadow.OffsetX = x;

				// 影の垂直オフセット
				x = font.Size * textObjData.TextEdit.StyleTbl.Shadow.VerOffset / 100.0;
				// The vertical offset uses the same scale and clamp.
				if( x < -1000 ){ x = -1000; }
				if( x > 1000 ){ x = 1000; }
				shadow.OffsetY = x;

				// 影の塗りつぶし
				fill = shadow.Fill;
				// The shadow copies no gradient data, and a mode other than 0, 1 or 2 keeps the
				// shadow's existing fill.
				fillStyle = new Win32.FillStyle();
				fillStyle.Mode = textObjData.TextEdit.StyleTbl.Shadow.Mode;
				fillStyle.Hatch = textObjData.TextEdit.StyleTbl.Shadow.Hatch;
				fillStyle.FaceColor = textObjData.TextEdit.StyleTbl.Shadow.FaceColor;
				fillStyle.BackColor = textObjData.TextEdit.StyleTbl.Shadow.BackColor;
				fillStyle.Roundness = new Win32.Point();

				if( fillStyle.Mode == 0 || fillStyle.Mode == 1 )
				{
					fill = MakeSolidBrush(fillStyle);
				}
				else if( fillStyle.Mode == 2 )
				{
					fill = MakeHatchBrush(fillStyle, false);
				}

				// The chosen brush becomes the shadow fill.
				shadow.Fill = fill;
			}

			// 矩形情報
			RectD bounds = RectD.Empty;
			// 座標（左上）Ｘ
			bounds.X = textObjData.RegularPosition.left / 10.0;
			// 座標（左上）Ｙ
			bounds.Y = textObjData.RegularPosition.top / 10.0;
			// 座標 幅
			bounds.Width = ( textObjData.RegularPosition.right - textObjData.RegularPosition.left ) / 10.0;
			// 座標 高さ
			bounds.Height = ( textObjData.RegularPosition.bottom - textObjData.RegularPosition.top ) / 10.0;
			// Stored tenths are divided by 10 and shifted by _cordOffset, like every other part.
			bounds.Offset( _cordOffset );
			// 幅高さ チェック
			if( bounds.Width <= 0 || bounds.Height <= 0 )
			{
				// パーツを捨てる
				parts.Dispose();
				// A frame with zero or negative size is dropped. The block does not fail the file.
				return;
			}

			// 各プロパティ項目を設定する
			parts.TextText = text;
			// Text, font, frame and shadow must all be set before GetInitBounds, which measures
			// the text with them.
			parts.Font = font;
			parts.Frame =frame;
			parts.Shadow = shadow;

			// 仮バウンドを作る
			parts.Bounds = bounds;
			// テキストからパーツの高精度なバウンドを取得
			bounds = parts.GetInitBounds(font, false, false);
			// パーツの矩形情報をセットする
			parts.Bounds = bounds;

			// 対角線（回転角度）計算
			FlipType flipType = FlipType.None;
			// Rotation is snapped to a quarter turn by MakeAngleFlipData.
			parts.RotationAngle = MakeAngleFlipData(textObjData.ObjBase, out flipType);
			parts.FlipType = flipType;

			// 編集可能
			parts.Editable = IsEditable( textObjData.ObjBase );

			// パーツリストに登録
			partsList.Add(parts);
		}

		//タイプアラインを作成する
		private void MakeTypalParts( long offset, PartsCollection partsList )
		{
			// タイプアラインオブジェクトのデータを取得する
			if( !IsInData( offset, System.Runtime.InteropServices.Marshal.SizeOf(typeof(Win32.TypalObjData)) ) ){ return; }
			// A typealign block that does not fit is skipped without failing the file. Font
			// settings come only from attribute index 0 of the style table.
			Win32.TypalObjData typalObjData = (Win32.TypalObjData)System.Runtime.InteropServices.Marshal.PtrToStructure(
				new IntPtr( _dataTop + offset ),typeof(Win32.TypalObjData));

			// タイプアラインオブジェクトを作成
			TypeAlign parts = new TypeAlign();

			// テキスト
			string text = typalObjData.ObjTypal.TextData.TextBuff;

			// パーツにフォント属性を設定
			TextFont font=parts.Font;

			// フォント属性（フォント情報１）
			// フォント名
			font.SetFontName(typalObjData.FontName);

			// 文字属性
			Win32.TextAttr textAttr = GetAttrInfo(typalObjData.ObjTypal.TextData.StyleTbl,0);

			// サイズ
			font.Size = textAttr.FontSize/10.0;

			// スタイル
			font.Style = GrapeSystems.Core.Common.FontStyle.Regular;

			// 太字
			if( (textAttr.Flags & 0x0001) != 0 )
			{
				// Bit 1 adds bold and bit 2 italic. No underline bit is read here.
				font.Style |= GrapeSystems.Core.Common.FontStyle.Bold;
			}

			// 斜体
			if( (textAttr.Flags & 0x0002) != 0 )
			{
				// Italic bit.
				font.Style |= GrapeSystems.Core.Common.FontStyle.Italic;
			}

			// ペン
			GrapeSystems.Core.Common.Pen pen = font.Stroke;

			// 色
			GrapeSystems.Core.Common.Color color = Colors.Transparent;
			// The stroke colour is used only when the pen pattern is non-zero.
			if( textAttr.Pen.Pattern != 0 )
			{
				int colorInt = (int)textAttr.Pen.Color.col;
				// Byte order is handled by ColorFromInt.
				color = ColorFromInt( colorInt );
			}
			pen.Brush = new GrapeSystems.Core.Common.SolidBrush(color);

			// 線幅
			double width=0;
			if( textAttr.Pen.Pattern != 0 )
			{
				// Below 1 becomes 0.1. Values 1 to 5 are multiplied by 10 and divided back, so 3
				// stays 3.0.
				width = textAttr.Pen.Width;
				if( width < 1 )
				{
					width = 1.0;
				}
				else if( width > 5 )
				{
					width = textAttr.Pen.Width;
				}
				else
				{
					width *= 10.0;
				}
				pen.Width = width / 10.0;
			}

			// 線始点
			pen.StartCap = LineCap.Round;

			// 線終点
			pen.EndCap = LineCap.Round;

			// 線結合点
			pen.LineJoin = LineJoin.MiterClipped;
			// The changed pen is written back to the font.
			font.Stroke = pen;

			// 塗りつぶし
			GrapeSystems.Core.Common.Brush fill = font.Fill;
			// Same mode mapping as for text: 0 or 1 solid, 2 hatch with colours not swapped,
			// anything else a gradient.
			Win32.FillStyle fillStyle = new Win32.FillStyle();
			fillStyle.Mode = textAttr.Fill.Mode;
			fillStyle.Hatch = textAttr.Fill.Hatch;
			fillStyle.Grad = textAttr.Fill.Grad;
			fillStyle.FaceColor = textAttr.Fill.FaceColor;
			fillStyle.BackColor = textAttr.Fill.BackColor;
			fillStyle.Roundness = new Win32.Point();
			if( fillStyle.Mode == 0 || fillStyle.Mode == 1 )
			{
				fill = MakeSolidBrush(fillStyle);
			}
			else if( fillStyle.Mode == 2 )
			{
				fill = MakeHatchBrush(fillStyle, false);
			}
			else
			{
				fill = MakeGradBrush(fillStyle);
			}
			// The chosen brush becomes the font fill.
			font.Fill = fill;

			// パーツにエフェクト属性を設定
			GrapeSystems.Pstyle.Common.TextEffect effect = parts.Effect;

			// 基本図形の種類
			effect.Type = GrapeSystems.Pstyle.Common.EffectType.TypeAlign;

			// 文字列の配置
			switch( typalObjData.ObjTypal.AlignStyle )
			{
				// Values 0 to 6 map in order. Any other value keeps the effect's existing
				// AlignStyle.
				case 0: effect.AlignStyle=AlignStyle.Upper1; break;
				case 1: effect.AlignStyle=AlignStyle.Upper2; break;
				case 2: effect.AlignStyle=AlignStyle.Left1; break;
				case 3: effect.AlignStyle=AlignStyle.Left2; break;
				case 4: effect.AlignStyle=AlignStyle.Lower1; break;
				case 5: effect.AlignStyle=AlignStyle.Lower2; break;
				case 6: effect.AlignStyle=AlignStyle.Right1; break;
			}

			// 文字の方向
			effect.CharDir = (typalObjData.ObjTypal.CharDirection == 0) ? TypeAlignCharacterDirection.Standard : TypeAlignCharacterDirection.Rotation;

			// 矩形情報
			RectD bounds = RectD.Empty;
			// 座標（左上）Ｘ
			bounds.X = typalObjData.RegularPosition.left / 10.0;
			// 座標（左上）Ｙ
			bounds.Y = typalObjData.RegularPosition.top / 10.0;
			// 座標 幅
			bounds.Width = ( typalObjData.RegularPosition.right - typalObjData.RegularPosition.left ) / 10.0;
			// 座標 高さ
			bounds.Height = ( typalObjData.RegularPosition.bottom - typalObjData.RegularPosition.top ) / 10.0;
			// Stored tenths are divided by 10 and shifted by _cordOffset.
			bounds.Offset( _cordOffset );
			// 幅高さチェック
			if( bounds.Width <= 0 || bounds.Height <= 0 )
			{
				// パーツを捨てる
				parts.Dispose();
				// A zero or negative size is dropped without failing the file.
				return;
			}

			// 基準位置のオフセット（表示座標～基準位置になるタイプアラインのオブジェクト座標）
			PointD basePoint = PointD.Empty;
			// Divided by 10 only. The base point is not shifted by _cordOffset.
			basePoint.X = typalObjData.ObjTypal.Offset.cx / 10.0;
			basePoint.Y = typalObjData.ObjTypal.Offset.cy / 10.0;

			// 配置基本図形の種類（４つの点のセット）
			PointD[] alignData = new PointD[4]{PointD.Empty,PointD.Empty,PointD.Empty,PointD.Empty};
			RectD baseShape = RectD.Empty; // 配置の基となる図形（長方形、楕円）
			// BaseShape 3 uses the four points read below instead of a rectangle.
			if( typalObjData.ObjTypal.BaseShape != 3 ) // ポリゴン以外のケース
			{
				baseShape = new RectD( new PointD(typalObjData.ObjTypal.Position.left / 10.0, typalObjData.ObjTypal.Position.top / 10.0 ),
					new PointD(typalObjData.ObjTypal.Position.right / 10.0, typalObjData.ObjTypal.Position.bottom / 10.0 ) );
			}

			PointD start, end, temp;
			switch( typalObjData.ObjTypal.BaseShape )
			{
				// Slot 0 holds the top-left corner, slot 1 the width and height, slot 2 the start
				// and end angles measured from the centre, and slot 3's X a flag that is 1 except
				// for AlignStyle 1.
				case 0: // 半円の弧
					alignData[0] = baseShape.TopLeft;
					alignData[1].X = baseShape.Width;
					alignData[1].Y = baseShape.Height;
					start = new PointD(typalObjData.ObjTypal.Arcstart.cx / 10.0, typalObjData.ObjTypal.Arcstart.cy / 10.0);
					end = new PointD(typalObjData.ObjTypal.Arcend.cx / 10.0, typalObjData.ObjTypal.Arcend.cy / 10.0);
					// AlignStyle 0 swaps the start and end points before the angles are taken.
					if( typalObjData.ObjTypal.AlignStyle == 0 )
					{
						temp = start;
						start = end;
						end = temp;
					}
					alignData[2].X = Angles.CalculateLineDegree(baseShape.Center, start);
					alignData[2].Y = Angles.CalculateLineDegree(baseShape.Center, end);
					// Flag left at 1 unless the style is 1.
					alignData[3].X = 1;
					if( typalObjData.ObjTypal.AlignStyle == 1 ) // 上２
					{
						alignData[3].X = 0;
					}
					break;

				// Circle: both angles are 90 with the flag at 1, or both 270 with the flag at 0
				// when AlignStyle is 3.
				case 1: // 円
					alignData[0] = baseShape.TopLeft;
					alignData[1].X = baseShape.Width;
					alignData[1].Y = baseShape.Height;
					alignData[2].X = 90;
					alignData[2].Y = 90;
					alignData[3].X = 1;
					if( typalObjData.ObjTypal.AlignStyle == 3 ) // 左２
					{
						alignData[2].X = 270;
						alignData[2].Y = 270;
						alignData[3].X = 0;
					}
					break;

				// Two corners only. Slots 2 and 3 stay empty.
				case 2: // 長方形
					alignData[0] = baseShape.TopLeft;
					alignData[1] = baseShape.BottomRight;
					break;

				// Four points divided by 10. They are not shifted by _cordOffset.
				case 3: // Polygon
					alignData[0] = new PointD(typalObjData.ObjTypal.Points.pnt0.x / 10.0,typalObjData.ObjTypal.Points.pnt0.y / 10.0 );
					alignData[1] = new PointD(typalObjData.ObjTypal.Points.pnt1.x / 10.0, typalObjData.ObjTypal.Points.pnt1.y / 10.0 );
					alignData[2] = new PointD(typalObjData.ObjTypal.Points.pnt2.x / 10.0, typalObjData.ObjTypal.Points.pnt2.y / 10.0 );
					alignData[3] = new PointD(typalObjData.ObjTypal.Points.pnt3.x / 10.0, typalObjData.ObjTypal.Points.pnt3.y / 10.0 );
					break;
			}

			// 各プロパティ項目設定
			parts.Empty = false;
			// Text and layout data are attached to the part.
			parts.Text = text;
			parts.Font = font;
			parts.Effect = effect;
			parts.Bounds = bounds;
			parts.BasePoint = basePoint;
			parts.AlignData = alignData;

			// 対角線（回転角度）計算
			FlipType flipType = FlipType.None;
			// Rotation and flip come from ObjBase.
			parts.RotationAngle = MakeAngleFlipData(typalObjData.ObjBase, out flipType);
			parts.FlipType = flipType;

			// 編集可能フラグ
			parts.Editable = IsEditable( typalObjData.ObjBase );

			// パーツの配置情報を更新する
			parts.UpdateCharacterInfo();

			// パーツの矩形を再計算する
			parts.UpdatePartsBounds( effect.CharDir );

			// パーツリストに登録
			partsList.Add(parts);
		}

		//イメージを作成する 成功したかどうかを返す
		private bool MakeImageParts( long offset, PartsCollection partsList )
		{
			// イメージオブジェクトのデータを取得する
			if( !IsInData( offset, System.Runtime.InteropServices.Marshal.SizeOf(typeof(Win32.ImageObjData)) ) ){ return false; }
			// An image record that does not fit fails the whole file.
			Win32.ImageObjData imageObjData = (Win32.ImageObjData)System.Runtime.InteropServices.Marshal.PtrToStructure(
					new IntPtr(_dataTop + offset),
					typeof(Win32.ImageObjData));

			// イメージオブジェクトのパーツを作成する
			GrapeSystems.Pstyle.Parts.Images.ImageBase parts = new ImageBase();

			// Image effect settings are collected here and written back later.
			ImageEffect imageEffect = parts.Effect;

			// 透明表示
			imageEffect.Transparent = (imageObjData.DibStyle.Transparent==0)?false:true;

			// 透明表示色
			if( imageEffect.Transparent )
			{
				// The transparent colour is read only when the transparency flag is set.
				imageEffect.TransparentColor = ColorFromInt( (int)imageObjData.DibStyle.TransColor.col );
			}

			// モノトーン
			imageEffect.MonotoneType = GrapeSystems.Pstyle.Common.MonotoneType.None;

			// 1 is monotone, 2 inverse monotone, 3 one-colour monotone with its own colour. Other
			// values keep None.
			switch( imageObjData.DibStyle.MonoTone )
			{
				case 1: imageEffect.MonotoneType = GrapeSystems.Pstyle.Common.MonotoneType.Monotone; break;
				case 2: imageEffect.MonotoneType = GrapeSystems.Pstyle.Common.MonotoneType.InverseMonotone; break;
				case 3:
					imageEffect.MonotoneType = GrapeSystems.Pstyle.Common.MonotoneType.OneColorMonotone;
					imageEffect.MonotoneColor = ColorFromInt((int)imageObjData.DibStyle.MonoColor.col);
					break;
			}

			// 矩形情報
			RectD bounds = new RectD( new PointD( imageObjData.RegularPosition.left / 10.0, imageObjData.RegularPosition.top / 10.0 ),
				new PointD( imageObjData.RegularPosition.right / 10.0, imageObjData.RegularPosition.bottom / 10.0 ) );
			// Corners are divided by 10 and shifted by _cordOffset.
			bounds.Offset( _cordOffset );

			// ビットマップデータの先頭アドレスを取得する
			offset += System.Runtime.InteropServices.Marshal.SizeOf(imageObjData);
			// The bitmap info header follows the image record directly.
			if( !IsInData( offset, System.Runtime.InteropServices.Marshal.SizeOf(typeof(Win32.BitmapInfoheader)) ) )
			{
				parts.Dispose();
				return false;
			}

			// ビットマップヘッダを取得する
			Win32.BitmapInfoheader bitmapHead =
				(Win32.BitmapInfoheader)System.Runtime.InteropServices.Marshal.PtrToStructure(
				new IntPtr(_dataTop + offset), typeof(Win32.BitmapInfoheader));
			// ヘッダのサイズ
			offset += System.Runtime.InteropServices.Marshal.SizeOf(bitmapHead);

			// ビットマップを作成するためビット深度を設定する
			System.Drawing.Imaging.PixelFormat bitmapFormat = System.Drawing.Imaging.PixelFormat.Format24bppRgb;
			// 1, 4 and 8 bits map to indexed formats. Every other bit count is treated as 24 bits.
			switch( bitmapHead.biBitCount )
			{
				case 1: bitmapFormat=System.Drawing.Imaging.PixelFormat.Format1bppIndexed; break;
				case 4: bitmapFormat=System.Drawing.Imaging.PixelFormat.Format4bppIndexed; break;
				case 8: bitmapFormat=System.Drawing.Imaging.PixelFormat.Format8bppIndexed; break;
			}

			// ビットマップデータの飛びビットを計算する
			int stride = ( bitmapHead.biBitCount * bitmapHead.biWidth + 31 ) / 32 * 4;
			// Row size for the format actually chosen. Example: 16 bits and width 10 give a stride
			// of 20 but a 24-bit row of 32, so the image is rejected.
			long rowBytes = ( (long)System.Drawing.Image.GetPixelFormatSize(bitmapFormat) * bitmapHead.biWidth + 31 ) / 32 * 4;
			// Rejects zero or negative sizes, rows too short for the chosen format, and pixel data
			// that would run past the buffer.
			if( bitmapHead.biWidth <= 0 || bitmapHead.biHeight <= 0 || stride < rowBytes
				|| !IsInData( offset, (long)stride * bitmapHead.biHeight ) )
			{
				parts.Dispose();
				return false;
			}

			// ビットマップを作成する
			Bitmap bitmap = new Bitmap( bitmapHead.biWidth, bitmapHead.biHeight, stride, bitmapFormat, new IntPtr( _dataTop + offset ));
			Image image = bitmap;

			// ビットマップ一時保存
			string tempFile = System.IO.Path.GetTempFileName();
			try
			{
				// A save failure disposes both objects and fails the file.
				image.Save( tempFile, System.Drawing.Imaging.ImageFormat.Bmp );
			}
			catch
			{
				// 初期化後失敗
				image.Dispose();
				parts.Dispose();
				return false;
			}
			// The bitmap is disposed once its file is written.
			image.Dispose();
			// The temporary file is deleted right after this source is built from it.
			GrapeSystems.Core.Common.ImageSource source = new GrapeSystems.Core.Common.ImageSource(tempFile);
			System.IO.File.Delete( tempFile );

			// 各パーツの項目を設定する
			// 矩形情報
			parts.Bounds = bounds;
			// ビットマップ読み込み
			parts.Source = source;
			// ビットマップ効果情報
			parts.Effect = imageEffect;
			// 対角線（回転角度）計算
			FlipType flipType = FlipType.None;
			// Rotation is snapped to a quarter turn by MakeAngleFlipData.
			parts.RotationAngle = MakeAngleFlipData(imageObjData.ObjBase, out flipType);
			parts.FlipType = flipType;

			// 編集可能
			parts.Editable = IsEditable( imageObjData.ObjBase );

			// パーツを更新
			parts.UpdateData();

			// イメージパーツをパーツリストに登録
			partsList.Add(parts);

			// Only this path counts the image as converted.
			return true;
		}

		//WMFを作成する 成功したかどうかを返す
		private bool MakeWmfParts( long offset, PartsCollection partsList )
		{
			// WMFオブジェクトのデータを取得する
			if( !IsInData( offset, System.Runtime.InteropServices.Marshal.SizeOf(typeof(Win32.WmfObjData)) ) ){ return false; }
			// A metafile record that does not fit fails the whole file.
			Win32.WmfObjData wmfObjData = (Win32.WmfObjData)System.Runtime.InteropServices.Marshal.PtrToStructure(
					new IntPtr(_dataTop + offset), typeof(Win32.WmfObjData));

			// WMFオブジェクトを作成
			GrapeSystems.Pstyle.Parts.Images.ImageBase parts = new ImageBase();

			// 矩形情報
			RectD bounds = new RectD( new PointD( wmfObjData.ObjBase.Position.left / 10.0, wmfObjData.ObjBase.Position.top / 10.0 ),
				new PointD( wmfObjData.ObjBase.Position.right / 10.0, wmfObjData.ObjBase.Position.bottom / 10.0 ) );
			// Bounds come from ObjBase.Position, unlike images, which use RegularPosition.
			bounds.Offset( _cordOffset );

			// WMFファイルに保存
			offset += System.Runtime.InteropServices.Marshal.SizeOf(wmfObjData);

			// Null means the metafile bytes did not fit the buffer or could not be written.
			GrapeSystems.Core.Common.ImageSource source = MakeImageSourceFromWmfData(wmfObjData, offset);
			// The part is disposed and the file fails.
			if(null==source){ parts.Dispose(); return false; }

			// WMFパーツの項目を設定する
			// バウンド
			parts.Bounds = bounds;

			// ファイル読み込み
			parts.Source = source;

			FlipType flipType = FlipType.None;
			// Rotation is snapped to a quarter turn by MakeAngleFlipData.
			parts.RotationAngle = MakeAngleFlipData(wmfObjData.ObjBase, out flipType);
			parts.FlipType = flipType;

			// 編集可能
			parts.Editable = IsEditable( wmfObjData.ObjBase );

			// パーツを更新
			parts.UpdateData();

			// パーツをパーツリストに追加
			partsList.Add(parts);
			// Only this path counts the metafile as converted.
			return true;
		}

		//WMFデータを作る
		private GrapeSystems.Core.Common.ImageSource MakeImageSourceFromWmfData( Win32.WmfObjData wmfObjData, long offset )
		{
			// Builds a header that goes in front of the raw metafile bytes: key, handle, bounding
			// box, units, reserved and checksum, written in that order below.
			Win32.MetaFileHeader header=new Win32.MetaFileHeader();
			header.BBox=new Win32.Small_Rect();
			// Each bound is cast to short, so values outside the short range are truncated.
			header.BBox.left=(short)wmfObjData.ObjWmf.RectWMF.left;
			header.BBox.top=(short)wmfObjData.ObjWmf.RectWMF.top;
			header.BBox.right=(short)wmfObjData.ObjWmf.RectWMF.right;
			header.BBox.bottom=(short)wmfObjData.ObjWmf.RectWMF.bottom;
			// The units value is copied as stored.
			header.Inch=wmfObjData.ObjWmf.UnitWMF;

			// バッファサイズを取得
			if( !IsInData( offset, wmfObjData.ObjWmf.BytesWMF ) ){ return null; }
			byte[] byteArray = new Byte[wmfObjData.ObjWmf.BytesWMF];

			// バッファにコピー
			System.Runtime.InteropServices.Marshal.Copy(new IntPtr( _dataTop + offset),byteArray,0,(int)wmfObjData.ObjWmf.BytesWMF);

			// 書き込み成功フラグ
			bool succeeded = true;

			// テンポラリファイル名を取得
			string tempFile = System.IO.Path.GetTempFileName();

			// ファイルを作る
			using( System.IO.FileStream wmfFile = new System.IO.FileStream( tempFile,
					   System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.None,8,System.IO.FileOptions.None) )
			{
				try
				{
					byte[] bytes;

					// ヘッダを書き込む
					bytes = System.BitConverter.GetBytes(header.Key);
					// Each header field is written with BitConverter in the machine's byte order.
					wmfFile.Write(bytes,0,bytes.Length);
					bytes = System.BitConverter.GetBytes(header.hMF);
					wmfFile.Write(bytes,0,bytes.Length);
					bytes = System.BitConverter.GetBytes(header.BBox.left);
					wmfFile.Write(bytes,0,bytes.Length);
					bytes = System.BitConverter.GetBytes(header.BBox.top);
					wmfFile.Write(bytes,0,bytes.Length);
					bytes = System.BitConverter.GetBytes(header.BBox.right);
					wmfFile.Write(bytes,0,bytes.Length);
					bytes = System.BitConverter.GetBytes(header.BBox.bottom);
					wmfFile.Write(bytes,0,bytes.Length);
					bytes = System.BitConverter.GetBytes(header.Inch);
					wmfFile.Write(bytes,0,bytes.Length);
					bytes = System.BitConverter.GetBytes(header.Reserved);
					wmfFile.Write(bytes,0,bytes.Length);
					bytes = System.BitConverter.GetBytes(header.Checksum);
					wmfFile.Write(bytes,0,bytes.Length);

					//WMFデータを書き込む
					wmfFile.Write(byteArray, 0,byteArray.Length);
				}
				catch
				{
					// Any write error leaves succeeded false, so no source is made.
					succeeded = false;
				}
				finally
				{
					// ファイルを閉じる
					wmfFile.Close();
				}
			}

			GrapeSystems.Core.Common.ImageSource source = null;
			if( succeeded )
			{
				source = new GrapeSystems.Core.Common.ImageSource(tempFile);
			}

			// The temporary file is deleted whether or not a source was made.
			System.IO.File.Delete(tempFile);

			// 失敗した場合、戻り値はnullになる
			return source;
		}

		// グループオブジェクト
		private bool MakeGroupParts( long offset, PartsCollection partsList )
		{
			bool result = true;

			// グループオブジェクトのデータを取得する
			if( !IsInData( offset, System.Runtime.InteropServices.Marshal.SizeOf(typeof(Win32.GroupObjData)) ) ){ return false; }
			// A group record that does not fit fails the whole file.
			Win32.GroupObjData groupObjData = (Win32.GroupObjData)System.Runtime.InteropServices.Marshal.PtrToStructure(
					new IntPtr(_dataTop + offset), typeof(Win32.GroupObjData));

			// グループ化オブジェクトを作成
			GrapeSystems.Core.Parts.Group.GroupBase parts = new GroupBase();

			// 矩形情報
			RectD bounds = new RectD( new PointD( groupObjData.ObjBase.Position.left / 10.0, groupObjData.ObjBase.Position.top / 10.0 ),
				new PointD( groupObjData.ObjBase.Position.right / 10.0, groupObjData.ObjBase.Position.bottom / 10.0 ) );
			// Corners are divided by 10 and shifted by _cordOffset.
			bounds.Offset( _cordOffset );
			parts.Bounds = bounds;

			// 対角線（回転角度）計算
			FlipType flipType = FlipType.None;
			// Rotation is snapped to a quarter turn by MakeAngleFlipData.
			parts.RotationAngle = MakeAngleFlipData(groupObjData.ObjBase, out flipType);
			parts.FlipType = flipType;

			// 編集可能
			parts.Editable = IsEditable( groupObjData.ObjBase );

			// グループオブジェクトのパーツリストを作成
			PartsCollection partsList2 = parts.PartsList;

			// グループオブジェクトのパーツ追加
			offset += System.Runtime.InteropServices.Marshal.SizeOf(groupObjData);
			// The child blocks follow the group record: a count and then blocks in the same layout
			// as the page. Nested groups repeat this call.
			result = ConvertBlocks(offset, partsList2);
			// The group is added only if every child converted. Otherwise the false result fails
			// the file.
			if( result )
			{
				// グループオブジェクトをパーツリストに追加
				partsList.Add(parts);

				// パーツの矩形再計算
				parts.CalculateBounds();
			}

			return result;
		}
  
  
		//矩形オブジェクトの基本情報を作成する
		private RectD MakeFigRectBaseData( Win32.ObjBase objBase, Win32.ObjRect objRect, out double rotationAngle, out FlipType flipType )
		{
			// 矩形情報
			RectD bounds = RectD.Empty;
			// Reads RegularPosition, not ObjBase.Position. Width is right minus left, in tenths.
			bounds.X = objRect.RegularPosition.left / 10.0;
			bounds.Y = objRect.RegularPosition.top / 10.0;
			bounds.Width = ( objRect.RegularPosition.right - objRect.RegularPosition.left ) / 10.0;
			bounds.Height = ( objRect.RegularPosition.bottom - objRect.RegularPosition.top ) / 10.0;
			// Shifted by _cordOffset like every other part.
			bounds.Offset( _cordOffset );

			// 対角線（回転角度）計算
			rotationAngle = MakeAngleFlipData(objBase, out flipType);

			// Rotation and flip reach the caller through the out parameters.
			return bounds;
		}

		//矩形、自由、多角形オブジェクトの基本情報をセットする
		private void SetFigBaseData( PartsBase parts, RectD bounds, double rotationAngle, FlipType flipType, bool editable )
		{
			// Bounds, rotation, flip and the editable flag are applied together to every figure
			// built here.
			parts.Bounds = bounds;
			parts.RotationAngle = rotationAngle;
			parts.FlipType = flipType;
			parts.Editable = editable;
		}

		/// <summary>
		/// Turns a stored arc point into an angle about the rectangle's centre. Example: width 200,
		/// height 100, cx and cy 1000 give x 100 and y 50. With a = 100 and b = 50, y becomes 100,
		/// so the angle is taken toward (100,100).
		/// </summary>
		private double CalcArcAngle( Win32.Rect rect, Win32.Size arcPos )
		{
			double width = rect.right - rect.left;
			double height = rect.bottom - rect.top;

			double x,y;
			// The stored value is scaled so that 2000 means the full width. A value of 1000 means
			// half the width.
			x = width * arcPos.cx / 2000;
			y = height * arcPos.cy / 2000;

			double a = width / 2.0;
			double b = height / 2.0;
			// Scales y by the ratio of the half-axes only when both exceed 1, which avoids
			// dividing by a tiny or zero half-height.
			if( a > 1 && b > 1 )
			{
				y *= (a / b);
			}

			// Angle of the scaled point measured from the origin.
			double angle = Angles.CalculateLineDegree( new PointD(0,0), new PointD(x,y) );

			return angle;
		}

		//自由オブジェクトの基本情報を作成する
		private RectD MakeFreeBaseData( Win32.ObjBase objBase )
		{
			// 矩形情報
			RectD bounds = RectD.Empty;
			// Reads ObjBase.Position directly, in tenths.
			bounds.X = objBase.Position.left / 10.0;
			bounds.Y = objBase.Position.top / 10.0;
			bounds.Width = ( objBase.Position.right - objBase.Position.left ) / 10.0;
			bounds.Height = ( objBase.Position.bottom - objBase.Position.top ) / 10.0;
			// Shifted by _cordOffset.
			bounds.Offset( _cordOffset );

			return bounds;
		}

		//角度と反転データを作る
		private double MakeAngleFlipData( Win32.ObjBase objBase, out FlipType flipType )
		{
			// 対角線（回転角度）計算
			double rotationAngle = (360-objBase.Radian)%360;
			// Converts the stored angle to the opposite direction and snaps it to the nearest
			// quarter turn. Example: Radian 300 gives 60 and then 90. Radian 10 gives 350 and then
			// 0.
			if( rotationAngle < 45 )
			{
				rotationAngle = 0;     // 度
			}
			else if( rotationAngle < 135 )
			{
				rotationAngle = 90;
			}
			else if( rotationAngle < 225 )
			{
				rotationAngle = 180;
			}
			else if( rotationAngle < 315 )
			{
				rotationAngle = 270;
			}
			else
			{
				rotationAngle = 0;
			}

			// 反転データ
			switch( objBase.TurnFlag & 0x03 )
			{
				// Bit 1 of TurnFlag means vertical and bit 2 horizontal. Both bits together give
				// Both, and all higher bits are ignored.
				case 1: // 上下
					flipType=FlipType.Vertical;
					break;
				case 2: // 左右
					flipType=FlipType.Horizontal;
					break;
				case 3: // 左右、上下
					flipType=FlipType.Both;
					break;
				default:
					flipType=FlipType.None;
					break;
			}

			return rotationAngle;
		}

		//編集可能かどうかを判定する
		private bool IsEditable( Win32.ObjBase objBase )
		{
			// Only a Locked value of zero makes a part editable.
			return objBase.Locked==0?true:false;
		}

		//矩形、自由オブジェクトのペン、塗りつぶしスタイルを設定する
		private void SetFigPenFillProperty( GrapeSystems.Core.Parts.Figures.Figure parts, Win32.FigDeco figDeco, bool closed )
		{
			// ペン
			SetPenStyle( parts, figDeco.Pen, closed );

			// 塗りつぶし
			if( closed )
			{
				// Open figures get no fill at all, so they keep the part's default fill.
				SetFillStyle( parts, figDeco.Fill );
			}
		}

		//矩形、自由、多角形オブジェクトのペンスタイルを設定する
		private void SetPenStyle( GrapeSystems.Core.Parts.Figures.Figure parts, Win32.PenStyle pen, bool closed )
		{
			// Sets up the figure's existing stroke.
			GrapeSystems.Core.Common.Pen gsPen = parts.Stroke;

			// 色
			GrapeSystems.Core.Common.Color color = Colors.Transparent;
			// Pattern 0 means no line, so the stroke colour becomes transparent but the width is
			// still set.
			if( pen.Pattern != 0 )
			{
				int colorInt = (int)pen.Color.col;
				color = ColorFromInt( colorInt );
			}
			gsPen.Brush = new GrapeSystems.Core.Common.SolidBrush(color);

			// 線幅
			double width = pen.Width / 10.0;
			// Width in tenths with a floor of 0.1. Example: 3 gives 0.3, and 0 gives 0.1.
			if( width < 0.1 ){ width = 0.1; }
			gsPen.Width = width;

			// 線の種類
			switch( pen.Pattern )
			{
				// 実線：Solid
				case 1:
					// Patterns 1 to 5 map to dash styles. Other values keep the pen's existing
					// style.
					gsPen.DashStyle = DashStyle.Solid;
					break;

				// 点線：Dot
				case 2:
					gsPen.DashStyle = DashStyle.AnotherDot;
					break;

				// 一点鎖線：DashDot
				case 3:
					gsPen.DashStyle = DashStyle.DashDot;
					break;

				// 二点鎖線：DashDotDot
				case 4:
					gsPen.DashStyle = DashStyle.DashDotDot;
					break;

				// 破線：Dash
				case 5:
					gsPen.DashStyle = DashStyle.Dash;
					break;

				// 線なし
				case 0:
					break;
			}

			// 閉曲線でないとき
			if(true !=closed)
			{
				// 線始点
				gsPen.StartCap = LineCap.Round;

				// 線終点
				gsPen.EndCap = LineCap.Round;
			}

			// 点線の時、点線の先端
			if( gsPen.DashStyle != DashStyle.Solid )
			{
				// Non-solid dashes get round ends.
				gsPen.DashCap = LineCap.Round;
			}

			// 線結合点
			gsPen.LineJoin = LineJoin.MiterClipped;
		}

		//矩形、自由、多角形オブジェクトの塗りつぶしスタイルを設定する
		private void SetFillStyle( GrapeSystems.Core.Parts.Figures.Figure parts, Win32.FillStyle fill )
		{
			// The chosen brush replaces the figure's fill.
			GrapeSystems.Core.Common.Brush gsFill = parts.Fill;

			// 0 and 1 give a solid brush, 2 a hatch, anything else a gradient.
			if( fill.Mode == 0 || fill.Mode == 1 )
			{
				gsFill = MakeSolidBrush(fill);
			}
			else if( fill.Mode == 2 )
			{
				// Passes true, so the face and back colours swap compared with text fills.
				gsFill = MakeHatchBrush(fill, true);
			}
			else
			{
				gsFill = MakeGradBrush(fill);
			}
			// The brush is assigned to the figure.
			parts.Fill = gsFill;
		}

		//ベタを取得する
		//Win32.FillStyleからGrapeSystems.Core.Common.SolidBrushを作成する
		private GrapeSystems.Core.Common.Brush MakeSolidBrush( Win32.FillStyle fill )
		{
			GrapeSystems.Core.Common.Color colorStart = Colors.Transparent;
			// Mode 0 gives a transparent brush. Only mode 1 uses the face colour.
			if( fill.Mode == 1 )
			{
				int col = (int)fill.FaceColor.col;
				colorStart = ColorFromInt( col );
			}
			// The brush wraps the chosen colour.
			GrapeSystems.Core.Common.Brush brush = new GrapeSystems.Core.Common.SolidBrush(colorStart);

			return brush;
		}

		//ハッチ（網線/格子）を取得する
		//Win32.FillStyleからGrapeSystems.Core.Common.HatchBrushを作成する
		private GrapeSystems.Core.Common.Brush MakeHatchBrush( Win32.FillStyle fill, bool fbc )
		{
			// ハッチスタイル
			GrapeSystems.Core.Common.HatchBrushStyle hatchStyle=GrapeSystems.Core.Common.HatchBrushStyle.Cross;
			// Values 0 to 5 map in order. Any other value falls back to BackwardDiagonal.
			switch( fill.Hatch )
			{
				case 0: hatchStyle = GrapeSystems.Core.Common.HatchBrushStyle.Cross; break;
				case 1: hatchStyle = GrapeSystems.Core.Common.HatchBrushStyle.DiagonalCross; break;
				case 2: hatchStyle = GrapeSystems.Core.Common.HatchBrushStyle.Vertical; break;
				case 3: hatchStyle = GrapeSystems.Core.Common.HatchBrushStyle.Horizontal; break;
				case 4: hatchStyle = GrapeSystems.Core.Common.HatchBrushStyle.ForwardDiagonal; break;
				case 5: hatchStyle = GrapeSystems.Core.Common.HatchBrushStyle.BackwardDiagonal; break;
				default: hatchStyle = GrapeSystems.Core.Common.HatchBrushStyle.BackwardDiagonal; break;
			}

			// ハッチ（網線/格子）の前景色
			int foreCol = (int)fill.FaceColor.col;
			int backCol = (int)fill.BackColor.col;
			// With fbc set, the back colour becomes the foreground and the face colour the
			// background.
			if( fbc )
			{
				foreCol = (int)fill.BackColor.col;
				backCol = (int)fill.FaceColor.col;
			}

			// HatchBrush属性を取得する
			// ハッチ（網線/格子）の前景色
			GrapeSystems.Core.Common.Color foreColor = ColorFromInt( foreCol );
			GrapeSystems.Core.Common.Color backColor = ColorFromInt( backCol );
			// HatchBrush作成
			GrapeSystems.Core.Common.Brush brush = new GrapeSystems.Core.Common.HatchBrush(hatchStyle,foreColor,backColor);

			// The hatch brush is returned.
			return brush;
		}

		//グラデを取得する
		//Win32.FillStyleからGrapeSystems.Core.Common.GradientBrushを作成する
		private GrapeSystems.Core.Common.Brush MakeGradBrush( Win32.FillStyle fill )
		{
			// グラデーションの形状
			GrapeSystems.Core.Common.GradientBrushStyle gradientStyle=GrapeSystems.Core.Common.GradientBrushStyle.Linear;
			// Shapes 0 to 3 map in order. Any other value keeps Linear.
			switch( fill.Grad.Shape )
			{
				case 0: gradientStyle = GrapeSystems.Core.Common.GradientBrushStyle.Linear; break;
				case 1: gradientStyle = GrapeSystems.Core.Common.GradientBrushStyle.Radial; break;
				case 2: gradientStyle = GrapeSystems.Core.Common.GradientBrushStyle.Conical; break;
				case 3: gradientStyle = GrapeSystems.Core.Common.GradientBrushStyle.Block; break;
			}

			// グラデーションの色データ
			GrapeSystems.Core.Common.GradientColor[] gradientColor = new GradientColor[fill.Grad.ColorNum];
			// One stop per stored colour. Stop 8 and later reuse the first stored colour and
			// position.
			for( int i=0; i<fill.Grad.ColorNum; i++ )
			{
				int iPos = 0;
				GrapeSystems.Core.Common.Color color = GetGradColor(fill.Grad, i, out iPos);
				GrapeSystems.Core.Common.GradientColor grad = new GradientColor(color,iPos);
				gradientColor[i] = grad;
			}

			// GradientBrush作成
			GrapeSystems.Core.Common.GradientBrush brush = new GrapeSystems.Core.Common.GradientBrush();

			// グラデーションの形状
			brush.Style = gradientStyle;

			// グラデーションの色の位置の配列
			brush.Colors = gradientColor;

			// グラデーションの中心
			brush.OffsetX = fill.Grad.Offset.x;
			// Offsets are copied without scaling.
			brush.OffsetY = fill.Grad.Offset.y;

			// グラデーションの角度（右回りの指定を左回りに変換する）
			brush.Angle = (360 - fill.Grad.Angle) % 360;
			// Converts the angle to the opposite direction for every style except Block. Example:
			// 30 becomes 330, and 0 stays 0.
			if( gradientStyle == GrapeSystems.Core.Common.GradientBrushStyle.Block ) // ブロックは変換しない
			{
				brush.Angle = fill.Grad.Angle;
			}
			// The gradient brush is returned.
			return brush;
		}

		//Colorを作る
		//Win32.pen、Win32.FillStyleからGrapeSystems.Core.Common.Colorを作成する
		private GrapeSystems.Core.Common.Color ColorFromInt( int col )
		{
			// Takes the low byte as red, the next as green and the third as blue. The top byte is
			// ignored. Example: 0x00336699 gives 0x99, 0x66, 0x33.
			GrapeSystems.Core.Common.Color color =	GrapeSystems.Core.Common.Color.FromArgb(
				( col ) & 0xff,
				( col & 0x0000ff00 ) >> 8,
				( col & 0x00ff0000 ) >> 16 );
			// The colour is returned.
			return color;
		}

		// グラデーションの色位置を取得する
		//Win32.FillStyleからGrapeSystems.Core.Common.Colorを作成する
		private GrapeSystems.Core.Common.Color GetGradColor( Win32.GradStyle grad, int index, out int pos )
		{
			// Indices past the colour count are clamped to the last colour.
			if( index >= grad.ColorNum )
			{
				index = grad.ColorNum - 1;
			}
			pos = 0;
			// Indices 0 to 7 pick the matching position. Any other index uses position 0.
			switch( index )
			{
				case 0: pos = grad.ColorPos.data0;
					break;
				case 1: pos = grad.ColorPos.data1;
					break;
				case 2: pos = grad.ColorPos.data2;
					break;
				case 3: pos = grad.ColorPos.data3;
					break;
				case 4: pos = grad.ColorPos.data4;
					break;
				case 5: pos = grad.ColorPos.data5;
					break;
				case 6: pos = grad.ColorPos.data6;
					break;
				case 7: pos = grad.ColorPos.data7;
					break;
				default: pos = grad.ColorPos.data0;
					break;
			}

			// The colour lookup uses the clamped index.
			return GetGradColor(grad, index);
		}

		//グラデーションの色を取得する
		//Win32.FillStyleからGrapeSystems.Core.Common.Colorを作成する
		private GrapeSystems.Core.Common.Color GetGradColor( Win32.GradStyle grad, int index )
		{
			// Index 0 is the default, so indices outside 0 to 7 return the first colour.
			GrapeSystems.Core.Common.Color color =	ColorFromInt((int)grad.ColorTbl.col0.col);
			switch( index )
			{
				case 0: color = ColorFromInt((int)grad.ColorTbl.col0.col);
					break;
				case 1: color = ColorFromInt((int)grad.ColorTbl.col1.col);
					break;
				case 2: color = ColorFromInt((int)grad.ColorTbl.col2.col);
					break;
				case 3: color = ColorFromInt((int)grad.ColorTbl.col3.col);
					break;
				case 4: color = ColorFromInt((int)grad.ColorTbl.col4.col);
					break;
				case 5: color = ColorFromInt((int)grad.ColorTbl.col5.col);
					break;
				case 6: color = ColorFromInt((int)grad.ColorTbl.col6.col);
					break;
				case 7: color = ColorFromInt((int)grad.ColorTbl.col7.col);
					break;
			}
			// The colour is returned.
			return color;
		}

		//InnerAttrBlockを取得する
		private Win32.TextLine GetLineInfo( Win32.TextLine512 lineInfo, int index )
		{
			// Finds a line among 512 stored as 16 groups of 32. Example: index 70 gives group 2,
			// entry 6. Index 512 or higher returns the first line.
			Win32.TextLine textLine = lineInfo.textLine00.textLine00;
			if( index < 512 )
			{
				int i = index % 32;
				switch( index / 32 )
				{
					case 0: textLine = GetLineInfo( lineInfo.textLine00, i );
						break;
					case 1: textLine = GetLineInfo( lineInfo.textLine01, i );
						break;
					case 2: textLine = GetLineInfo( lineInfo.textLine02, i );
						break;
					case 3: textLine = GetLineInfo( lineInfo.textLine03, i );
						break;
					case 4: textLine = GetLineInfo( lineInfo.textLine04, i );
						break;
					case 5: textLine = GetLineInfo( lineInfo.textLine05, i );
						break;
					case 6: textLine = GetLineInfo( lineInfo.textLine06, i );
						break;
					case 7: textLine = GetLineInfo( lineInfo.textLine07, i );
						break;
					case 8: textLine = GetLineInfo( lineInfo.textLine08, i );
						break;
					case 9: textLine = GetLineInfo( lineInfo.textLine09, i );
						break;
					case 10: textLine = GetLineInfo( lineInfo.textLine10, i );
						break;
					case 11: textLine = GetLineInfo( lineInfo.textLine11, i );
						break;
					case 12: textLine = GetLineInfo( lineInfo.textLine12, i );
						break;
					case 13: textLine = GetLineInfo( lineInfo.textLine13, i );
						break;
					case 14: textLine = GetLineInfo( lineInfo.textLine14, i );
						break;
					case 15: textLine = GetLineInfo( lineInfo.textLine15, i );
						break;
				}
			}
			return textLine;
		}

		//InnerAttrBlockを取得する
		private Win32.TextLine GetLineInfo( Win32.TextLine32 lineInfo, int index )
		{
			// Index 32 or higher returns entry 0.
			Win32.TextLine textLine = lineInfo.textLine00;
			if( index < 32 )
			{
				switch( index )
				{
					case 0: textLine = lineInfo.textLine00;
						break;
					case 1: textLine = lineInfo.textLine01;
						break;
					case 2: textLine = lineInfo.textLine02;
						break;
					case 3: textLine = lineInfo.textLine03;
						break;
					case 4: textLine = lineInfo.textLine04;
						break;
					case 5: textLine = lineInfo.textLine05;
						break;
					case 6: textLine = lineInfo.textLine06;
						break;
					case 7: textLine = lineInfo.textLine07;
						break;
					case 8: textLine = lineInfo.textLine08;
						break;
					case 9: textLine = lineInfo.textLine09;
						break;
					case 10: textLine = lineInfo.textLine10;
						break;
					case 11: textLine = lineInfo.textLine11;
						break;
					case 12: textLine = lineInfo.textLine12;
						break;
					case 13: textLine = lineInfo.textLine13;
						break;
					case 14: textLine = lineInfo.textLine14;
						break;
					case 15: textLine = lineInfo.textLine15;
						break;
					case 16: textLine = lineInfo.textLine16;
						break;
					case 17: textLine = lineInfo.textLine17;
						break;
					case 18: textLine = lineInfo.textLine18;
						break;
					case 19: textLine = lineInfo.textLine19;
						break;
					case 20: textLine = lineInfo.textLine20;
						break;
					case 21: textLine = lineInfo.textLine21;
						break;
					case 22: textLine = lineInfo.textLine22;
						break;
					case 23: textLine = lineInfo.textLine23;
						break;
					case 24: textLine = lineInfo.textLine24;
						break;
					case 25: textLine = lineInfo.textLine25;
						break;
					case 26: textLine = lineInfo.textLine26;
						break;
					case 27: textLine = lineInfo.textLine27;
						break;
					case 28: textLine = lineInfo.textLine28;
						break;
					case 29: textLine = lineInfo.textLine29;
						break;
					case 30: textLine = lineInfo.textLine30;
						break;
					case 31: textLine = lineInfo.textLine31;
						break;
				}
			}
			// The selected line is returned.
			return textLine;
		}

		//文字属性を取得する
		private Win32.TextAttr GetAttrInfo( Win32.TextAttr64 attrInfo, int index )
		{
			// Finds an attribute among 64 stored as 8 groups of 8. Example: index 19 gives group
			// 2, entry 3. Index 64 or higher returns the first attribute.
			Win32.TextAttr textAttr = attrInfo.textAttr0.textAttr0;
			if( index < 64 )
			{
				int i = index % 8;
				switch( index / 8 )
				{
					case 0: textAttr = GetAttrInfo( attrInfo.textAttr0, i );
						break;
					case 1: textAttr = GetAttrInfo( attrInfo.textAttr1, i );
						break;
					case 2: textAttr = GetAttrInfo( attrInfo.textAttr2, i );
						break;
					case 3: textAttr = GetAttrInfo( attrInfo.textAttr3, i );
						break;
					case 4: textAttr = GetAttrInfo( attrInfo.textAttr4, i );
						break;
					case 5: textAttr = GetAttrInfo( attrInfo.textAttr5, i );
						break;
					case 6: textAttr = GetAttrInfo( attrInfo.textAttr6, i );
						break;
					case 7: textAttr = GetAttrInfo( attrInfo.textAttr7, i );
						break;
				}
			}
			return textAttr;
		}

		//文字属性を取得する
		private Win32.TextAttr GetAttrInfo( Win32.TextAttr8 attrInfo, int index )
		{
			// Index 8 or higher returns entry 0.
			Win32.TextAttr textAttr = attrInfo.textAttr0;
			if( index < 8 )
			{
				switch( index )
				{
					case 0: textAttr = attrInfo.textAttr0;
						break;
					case 1: textAttr = attrInfo.textAttr1;
						break;
					case 2: textAttr = attrInfo.textAttr2;
						break;
					case 3: textAttr = attrInfo.textAttr3;
						break;
					case 4: textAttr = attrInfo.textAttr4;
						break;
					case 5: textAttr = attrInfo.textAttr5;
						break;
					case 6: textAttr = attrInfo.textAttr6;
						break;
					case 7: textAttr = attrInfo.textAttr7;
						break;
				}
			}
			// The selected attribute is returned.
			return textAttr;
		}
	}

}
