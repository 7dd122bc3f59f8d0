/*
 * Asks whether one existing output file may be overwritten and reports the answer as the integer
 * Mode after the window closes. Update puts the file name into the message before showing, and
 * each of the four buttons passes its code to Choose, which stores it and closes the form.
 */
using System;
using System.Windows.Forms;

namespace NEO_Converter
{
	/// <summary>
	/// 変換先に同じ名前のファイルがあるときに、上書きするかどうかを確認します。
	/// Mode は 0 上書き、1 キャンセル（このファイルを飛ばす）、2 すべて上書き、3 中止です。
	/// </summary>
	public class CheckOverWriteDialog : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Label labelMessage;
		private System.Windows.Forms.Button buttonOverWrite;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonOverWriteAll;
		private System.Windows.Forms.Button buttonAbort;
		// 選ばずに閉じたときはキャンセル
		private int _mode = 1;

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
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
			this.labelMessage = new System.Windows.Forms.Label();
			this.buttonOverWrite = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonOverWriteAll = new System.Windows.Forms.Button();
			this.buttonAbort = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labelMessage
			// 
			this.labelMessage.Location = new System.Drawing.Point(17, 15);
			this.labelMessage.Name = "labelMessage";
			this.labelMessage.Size = new System.Drawing.Size(378, 36);
			this.labelMessage.TabIndex = 0;
			this.labelMessage.UseMnemonic = false;
			// 
			// buttonOverWrite
			// 
			this.buttonOverWrite.Location = new System.Drawing.Point(17, 62);
			this.buttonOverWrite.Name = "buttonOverWrite";
			this.buttonOverWrite.Size = new System.Drawing.Size(90, 23);
			this.buttonOverWrite.TabIndex = 1;
			this.buttonOverWrite.Text = "上書き";
			this.buttonOverWrite.UseVisualStyleBackColor = true;
			this.buttonOverWrite.Click += new System.EventHandler(this.buttonOverWrite_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.Location = new System.Drawing.Point(113, 62);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(90, 23);
			this.buttonCancel.TabIndex = 2;
			this.buttonCancel.Text = "キャンセル";
			this.buttonCancel.UseVisualStyleBackColor = true;
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			// 
			// buttonOverWriteAll
			// 
			this.buttonOverWriteAll.Location = new System.Drawing.Point(209, 62);
			this.buttonOverWriteAll.Name = "buttonOverWriteAll";
			this.buttonOverWriteAll.Size = new System.Drawing.Size(90, 23);
			this.buttonOverWriteAll.TabIndex = 3;
			this.buttonOverWriteAll.Text = "すべて上書き";
			this.buttonOverWriteAll.UseVisualStyleBackColor = true;
			this.buttonOverWriteAll.Click += new System.EventHandler(this.buttonOverWriteAll_Click);
			// 
			// buttonAbort
			// 
			this.buttonAbort.Location = new System.Drawing.Point(305, 62);
			this.buttonAbort.Name = "buttonAbort";
			this.buttonAbort.Size = new System.Drawing.Size(90, 23);
			this.buttonAbort.TabIndex = 4;
			this.buttonAbort.Text = "中止";
			this.buttonAbort.UseVisualStyleBackColor = true;
			this.buttonAbort.Click += new System.EventHandler(this.buttonAbort_Click);
			// 
			// CheckOverWriteDialog
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(412, 97);
			this.Controls.Add(this.labelMessage);
			this.Controls.Add(this.buttonOverWrite);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOverWriteAll);
			this.Controls.Add(this.buttonAbort);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CheckOverWriteDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "上書きの確認";
			this.ResumeLayout(false);

		}
		#endregion

		public CheckOverWriteDialog()
		{
			InitializeComponent();
		}

		/// <summary>
		/// _mode is set only at construction and in Choose, so a reused instance reports its
		/// previous answer until a button is pressed again.
		/// </summary>
		public int Mode
		{
			get { return _mode; }
		}

		// 確認するファイル名を表示します。
		public void Update( string fileName )
		{
			// The label has UseMnemonic off, so an & in the name is shown as itself rather than as
			// an access-key underline.
			labelMessage.Text = "「" + fileName + "」の変換先のファイルは既に存在します。上書きしますか？";
		}

		private void Choose( int mode )
		{
			_mode = mode;
			this.Close();
		}

		private void buttonOverWrite_Click(object sender, System.EventArgs e)
		{
			Choose( 0 );
		}

		private void buttonCancel_Click(object sender, System.EventArgs e)
		{
			// Esc also ends here, because buttonCancel is the form's CancelButton.
			Choose( 1 );
		}

		private void buttonOverWriteAll_Click(object sender, System.EventArgs e)
		{
			Choose( 2 );
		}

		private void buttonAbort_Click(object sender, System.EventArgs e)
		{
			Choose( 3 );
		}
	}
}
