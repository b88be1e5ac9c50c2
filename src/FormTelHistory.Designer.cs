namespace valtavex
{
    partial class FormTelHistory
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.dataGridViewTelHistory = new System.Windows.Forms.DataGridView();
            this.buttonOpen = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewTelHistory)).BeginInit();
            this.SuspendLayout();
            // 
            // dataGridViewTelHistory
            // 
            this.dataGridViewTelHistory.AllowUserToAddRows = false;
            this.dataGridViewTelHistory.AllowUserToDeleteRows = false;
            this.dataGridViewTelHistory.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewTelHistory.Location = new System.Drawing.Point(0, 0);
            this.dataGridViewTelHistory.Name = "dataGridViewTelHistory";
            this.dataGridViewTelHistory.RowTemplate.Height = 21;
            this.dataGridViewTelHistory.Size = new System.Drawing.Size(540, 225);
            this.dataGridViewTelHistory.TabIndex = 0;
            this.dataGridViewTelHistory.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewTelHistory_CellDoubleClick);
            // 
            // buttonOpen
            // 
            this.buttonOpen.Location = new System.Drawing.Point(19, 234);
            this.buttonOpen.Name = "buttonOpen";
            this.buttonOpen.Size = new System.Drawing.Size(49, 23);
            this.buttonOpen.TabIndex = 1;
            this.buttonOpen.Text = "選択";
            this.buttonOpen.UseVisualStyleBackColor = true;
            this.buttonOpen.Click += new System.EventHandler(this.button1_Click);
            // 
            // FormTelHistory
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(539, 262);
            this.Controls.Add(this.buttonOpen);
            this.Controls.Add(this.dataGridViewTelHistory);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "FormTelHistory";
            this.Text = "着信履歴";
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewTelHistory)).EndInit();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.DataGridView dataGridViewTelHistory;
        private System.Windows.Forms.Button buttonOpen;
    }
}
