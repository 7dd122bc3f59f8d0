/*
 * Progress window that the converting code drives from outside: it sets ProgressMin and
 * ProgressMax, then updates FileName and calls PerformStep, which moves the bar by one because
 * Step is 1. The abort button does not stop anything by itself; it only sets the flag and
 * DialogResult, which the caller has to check. ControlBox is off, so the window has no close box
 * of its own.
 */
using System;
using System.Windows.Forms;

namespace NEO_Converter
{
	/// <summary>
	/// 変換中の進み具合を表示します。中断ボタンで変換を中断できます。
	/// </summary>
	public class WaitingDialog : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Label labelFileName;
		private System.Windows.Forms.ProgressBar progressBar;
		private System.Windows.Forms.Button buttonAbort;
		private bool _isAborting;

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
			this.labelFileName = new System.Windows.Forms.Label();
			this.progressBar = new System.Windows.Forms.ProgressBar();
			this.buttonAbort = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labelFileName
			// 
			this.labelFileName.AutoEllipsis = true;
			this.labelFileName.Location = new System.Drawing.Point(17, 15);
			this.labelFileName.Name = "labelFileName";
			this.labelFileName.Size = new System.Drawing.Size(320, 18);
			this.labelFileName.TabIndex = 0;
			this.labelFileName.UseMnemonic = false;
			// 
			// progressBar
			// 
			this.progressBar.Location = new System.Drawing.Point(17, 40);
			this.progressBar.Name = "progressBar";
			this.progressBar.Size = new System.Drawing.Size(320, 18);
			this.progressBar.Step = 1;
			this.progressBar.TabIndex = 1;
			// 
			// buttonAbort
			// 
			this.buttonAbort.Location = new System.Drawing.Point(247, 68);
			this.buttonAbort.Name = "buttonAbort";
			this.buttonAbort.Size = new System.Drawing.Size(90, 23);
			this.buttonAbort.TabIndex = 2;
			this.buttonAbort.Text = "中断";
			this.buttonAbort.UseVisualStyleBackColor = true;
			this.buttonAbort.Click += new System.EventHandler(this.buttonAbort_Click);
			// 
			// WaitingDialog
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(354, 103);
			this.ControlBox = false;
			this.Controls.Add(this.labelFileName);
			this.Controls.Add(this.progressBar);
			this.Controls.Add(this.buttonAbort);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "WaitingDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "変換中";
			this.ResumeLayout(false);

		}
		#endregion

		public WaitingDialog()
		{
			InitializeComponent();
		}

		public int ProgressMin
		{
			get { return progressBar.Minimum; }
			set { progressBar.Minimum = value; }
		}

		public int ProgressMax
		{
			get { return progressBar.Maximum; }
			set { progressBar.Maximum = value; }
		}

		// 変換中のファイル名、または終わりの状態
		public string FileName
		{
			get { return labelFileName.Text; }
			set
			{
				labelFileName.Text = value;
				// Update repaints the label at once, so the new name appears without waiting for
				// pending paint messages to be processed.
				labelFileName.Update();
			}
		}

		public bool IsAborting
		{
			get { return _isAborting; }
		}

		public void PerformStep()
		{
			progressBar.PerformStep();
		}

		private void buttonAbort_Click(object sender, System.EventArgs e)
		{
			// 変換側は次のファイルの前に IsAborting を、終わった後に DialogResult を見ます。
			_isAborting = true;
			this.DialogResult = DialogResult.Abort;
			// Disabling the button blocks a second press, and _isAborting is never cleared, so
			// IsAborting stays true for the life of the form.
			buttonAbort.Enabled = false;
		}
	}
}
