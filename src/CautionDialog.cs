/*
 * Shows fixed text on how the conversion names, overwrites, skips and counts files, centred on its
 * parent, with a single close button.
 */
using System;
using System.Windows.Forms;

namespace NEO_Converter
{
	/// <summary>
	/// 変換についての注意を表示します。
	/// </summary>
	public class CautionDialog : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Label labelCaution;
		private System.Windows.Forms.Button buttonClose;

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
			this.labelCaution = new System.Windows.Forms.Label();
			this.buttonClose = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labelCaution
			// 
			this.labelCaution.Location = new System.Drawing.Point(17, 15);
			this.labelCaution.Name = "labelCaution";
			this.labelCaution.Size = new System.Drawing.Size(420, 80);
			this.labelCaution.TabIndex = 0;
			this.labelCaution.Text = "・チェックした文書は、同じ名前で拡張子を「.WPB」に変えて変換先フォルダに保存します。\r\n"
				+ "・変換先に同じ名前のファイルがある場合は、上書きするかどうかを確認します。\r\n"
				+ "・読み込めない文書や保存できない文書は、メッセージを出さずに飛ばします。変換した数には保存できた文書だけを数えます。\r\n"
				+ "・回転角度は 0、90、180、270 度のいずれかになります。";
			// 
			// buttonClose
			// 
			this.buttonClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonClose.Location = new System.Drawing.Point(347, 105);
			this.buttonClose.Name = "buttonClose";
			this.buttonClose.Size = new System.Drawing.Size(90, 23);
			this.buttonClose.TabIndex = 1;
			this.buttonClose.Text = "閉じる";
			this.buttonClose.UseVisualStyleBackColor = true;
			// 
			// CautionDialog
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.buttonClose;
			this.ClientSize = new System.Drawing.Size(454, 140);
			this.Controls.Add(this.labelCaution);
			this.Controls.Add(this.buttonClose);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CautionDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "ご注意";
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The close button carries DialogResult.Cancel and is also the CancelButton, so both it
		/// and Esc close the window with Cancel.
		/// </summary>
		public CautionDialog()
		{
			InitializeComponent();
		}
	}
}
