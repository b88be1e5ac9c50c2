namespace valtavex
{
  partial class FormNotifyMailBody {
    private System.ComponentModel.IContainer components = null;

    protected override void Dispose(bool disposing) {
      if (disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent() {
      this.textBoxNotifyMailBody = new System.Windows.Forms.TextBox();
      this.button1 = new System.Windows.Forms.Button();
      this.button2 = new System.Windows.Forms.Button();
      this.SuspendLayout();
      // 
      // textBoxNotifyMailBody
      // 
      this.textBoxNotifyMailBody.Location = new System.Drawing.Point(8, 10);
      this.textBoxNotifyMailBody.Multiline = true;
      this.textBoxNotifyMailBody.Name = "textBoxNotifyMailBody";
      this.textBoxNotifyMailBody.Size = new System.Drawing.Size(442, 210);
      this.textBoxNotifyMailBody.TabIndex = 0;
      // 
      // button1
      // 
      this.button1.Location = new System.Drawing.Point(273, 226);
      this.button1.Name = "button1";
      this.button1.Size = new System.Drawing.Size(77, 24);
      this.button1.TabIndex = 1;
      this.button1.Text = "保存";
      this.button1.UseVisualStyleBackColor = true;
      this.button1.Click += new System.EventHandler(this.button1_Click);
      // 
      // button2
      // 
      this.button2.Location = new System.Drawing.Point(365, 226);
      this.button2.Name = "button2";
      this.button2.Size = new System.Drawing.Size(77, 24);
      this.button2.TabIndex = 2;
      this.button2.Text = "キャンセル";
      this.button2.UseVisualStyleBackColor = true;
      this.button2.Click += new System.EventHandler(this.button2_Click);
      // 
      // FormNotifyMailBody
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(462, 262);
      this.Controls.Add(this.button2);
      this.Controls.Add(this.button1);
      this.Controls.Add(this.textBoxNotifyMailBody);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
      this.Name = "FormNotifyMailBody";
      this.Text = "ポイント残高通知メール編集画面";
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    private System.Windows.Forms.TextBox textBoxNotifyMailBody;
    private System.Windows.Forms.Button button1;
    private System.Windows.Forms.Button button2;
  }
}
