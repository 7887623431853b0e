namespace TELTATRO.PluginEngineKit
{
	partial class PluginDialogPage
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
			this.mPluginGridView = new TELTATRO.AppKit.DataGridViewEx();
			this.mLblRestart = new System.Windows.Forms.Label();
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.PName = new TELTATRO.AppKit.DataGridViewTextBoxColumnEx();
			this.PDescription = new TELTATRO.AppKit.DataGridViewTextBoxColumnEx();
			this.PVersion = new TELTATRO.AppKit.DataGridViewTextBoxColumnEx();
			this.PEnable = new TELTATRO.AppKit.DataGridViewButtonColumnEx();
			((System.ComponentModel.ISupportInitialize)(this.mPluginGridView)).BeginInit();
			this.tableLayoutPanel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// mPluginGridView
			// 
			this.mPluginGridView.AllowUserToAddRows = false;
			this.mPluginGridView.AllowUserToDeleteRows = false;
			this.mPluginGridView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.mPluginGridView.BackgroundColor = System.Drawing.SystemColors.Control;
			this.mPluginGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.mPluginGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.PName,
            this.PDescription,
            this.PVersion,
            this.PEnable});
			this.mPluginGridView.Location = new System.Drawing.Point(3, 3);
			this.mPluginGridView.Name = "mPluginGridView";
			this.mPluginGridView.RowHeadersVisible = false;
			this.mPluginGridView.RowTemplate.Height = 28;
			this.mPluginGridView.RowTemplate.ReadOnly = true;
			this.mPluginGridView.RowTemplate.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			this.mPluginGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.mPluginGridView.Size = new System.Drawing.Size(476, 307);
			this.mPluginGridView.TabIndex = 0;
			// 
			// mLblRestart
			// 
			this.mLblRestart.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.mLblRestart.AutoSize = true;
			this.mLblRestart.Location = new System.Drawing.Point(3, 316);
			this.mLblRestart.Margin = new System.Windows.Forms.Padding(3);
			this.mLblRestart.Name = "mLblRestart";
			this.mLblRestart.Size = new System.Drawing.Size(319, 13);
			this.mLblRestart.TabIndex = 1;
			this.mLblRestart.Text = "Note: You should restart application for changes to take full effect.";
			this.mLblRestart.Visible = false;
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.ColumnCount = 1;
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.Controls.Add(this.mPluginGridView, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.mLblRestart, 0, 1);
			this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 2;
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.Size = new System.Drawing.Size(482, 332);
			this.tableLayoutPanel1.TabIndex = 2;
			// 
			// PName
			// 
			this.PName.HeaderText = "Name";
			this.PName.Name = "PName";
			this.PName.DeviceIndependentWidth = 100;

			// 
			// PDescription
			// 
            this.PDescription.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.PDescription.FillWeight = 80F;
			this.PDescription.HeaderText = "Description";
			this.PDescription.Name = "PDescription";
			// 
			// PVersion
			// 
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            this.PVersion.DefaultCellStyle = dataGridViewCellStyle1;
			this.PVersion.HeaderText = "Version";
			this.PVersion.Name = "PVersion";
			this.PVersion.DeviceIndependentWidth = 50;

			// 
			// PEnable
			// 
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle2.Padding = new System.Windows.Forms.Padding(2);
            this.PEnable.DefaultCellStyle = dataGridViewCellStyle2;
			this.PEnable.HeaderText = "";
			this.PEnable.Name = "PEnable";
			this.PEnable.DeviceIndependentWidth = 90;
			// 
			// PluginDialogPage
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(482, 332);
            this.Controls.Add(this.tableLayoutPanel1);
			this.Name = "PluginDialogPage";
			this.Text = "PluginDialog";
			((System.ComponentModel.ISupportInitialize)(this.mPluginGridView)).EndInit();
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.ResumeLayout(false);

		}

		#endregion

		private System.Windows.Forms.DataGridView mPluginGridView;
		private System.Windows.Forms.Label mLblRestart;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		private TELTATRO.AppKit.DataGridViewTextBoxColumnEx PName;
		private TELTATRO.AppKit.DataGridViewTextBoxColumnEx PDescription;
		private TELTATRO.AppKit.DataGridViewTextBoxColumnEx PVersion;
		private TELTATRO.AppKit.DataGridViewButtonColumnEx PEnable;
	}
}
