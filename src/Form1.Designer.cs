namespace valtavex
{
    partial class Form1
    {
        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナで生成されたコード

        private void InitializeComponent()
        {
            this.groupBoxCustomer = new System.Windows.Forms.GroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.textBoxStapoId = new System.Windows.Forms.TextBox();
            this.textBoxName = new System.Windows.Forms.TextBox();
            this.textBoxTel = new System.Windows.Forms.TextBox();
            this.textBoxMail = new System.Windows.Forms.TextBox();
            this.buttonCont = new System.Windows.Forms.Button();
            this.buttonTelHistory = new System.Windows.Forms.Button();
            this.buttonAllList = new System.Windows.Forms.Button();
            this.buttonAutoMailBody = new System.Windows.Forms.Button();
            this.buttonContMail1 = new System.Windows.Forms.Button();
            this.buttonContMail2 = new System.Windows.Forms.Button();
            this.buttonContMail3 = new System.Windows.Forms.Button();
            this.buttonContMail4 = new System.Windows.Forms.Button();
            this.groupBoxApp = new System.Windows.Forms.GroupBox();
            this.dataGridViewApp = new System.Windows.Forms.DataGridView();
            this.buttonAppTry = new System.Windows.Forms.Button();
            this.buttonAppExec = new System.Windows.Forms.Button();
            this.groupBoxCustomer.SuspendLayout();
            this.groupBoxApp.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewApp)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBoxCustomer
            // 
            this.groupBoxCustomer.Controls.Add(this.label1);
            this.groupBoxCustomer.Controls.Add(this.label2);
            this.groupBoxCustomer.Controls.Add(this.label3);
            this.groupBoxCustomer.Controls.Add(this.label4);
            this.groupBoxCustomer.Controls.Add(this.textBoxStapoId);
            this.groupBoxCustomer.Controls.Add(this.textBoxName);
            this.groupBoxCustomer.Controls.Add(this.textBoxTel);
            this.groupBoxCustomer.Controls.Add(this.textBoxMail);
            this.groupBoxCustomer.Location = new System.Drawing.Point(12, 12);
            this.groupBoxCustomer.Name = "groupBoxCustomer";
            this.groupBoxCustomer.Size = new System.Drawing.Size(400, 140);
            this.groupBoxCustomer.TabIndex = 0;
            this.groupBoxCustomer.TabStop = false;
            this.groupBoxCustomer.Text = "顧客情報";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 25);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(90, 12);
            this.label1.TabIndex = 0;
            this.label1.Text = "会員No";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 53);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(90, 12);
            this.label2.TabIndex = 2;
            this.label2.Text = "氏名";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(12, 81);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(90, 12);
            this.label3.TabIndex = 4;
            this.label3.Text = "TEL";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(12, 109);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(90, 12);
            this.label4.TabIndex = 6;
            this.label4.Text = "メールアドレス";
            // 
            // textBoxStapoId
            // 
            this.textBoxStapoId.Location = new System.Drawing.Point(110, 22);
            this.textBoxStapoId.Name = "textBoxStapoId";
            this.textBoxStapoId.ReadOnly = true;
            this.textBoxStapoId.Size = new System.Drawing.Size(275, 19);
            this.textBoxStapoId.TabIndex = 1;
            // 
            // textBoxName
            // 
            this.textBoxName.Location = new System.Drawing.Point(110, 50);
            this.textBoxName.Name = "textBoxName";
            this.textBoxName.ReadOnly = true;
            this.textBoxName.Size = new System.Drawing.Size(275, 19);
            this.textBoxName.TabIndex = 3;
            // 
            // textBoxTel
            // 
            this.textBoxTel.Location = new System.Drawing.Point(110, 78);
            this.textBoxTel.Name = "textBoxTel";
            this.textBoxTel.ReadOnly = true;
            this.textBoxTel.Size = new System.Drawing.Size(275, 19);
            this.textBoxTel.TabIndex = 5;
            // 
            // textBoxMail
            // 
            this.textBoxMail.Location = new System.Drawing.Point(110, 106);
            this.textBoxMail.Name = "textBoxMail";
            this.textBoxMail.ReadOnly = true;
            this.textBoxMail.Size = new System.Drawing.Size(275, 19);
            this.textBoxMail.TabIndex = 7;
            // 
            // buttonCont
            // 
            this.buttonCont.Location = new System.Drawing.Point(430, 18);
            this.buttonCont.Name = "buttonCont";
            this.buttonCont.Size = new System.Drawing.Size(150, 28);
            this.buttonCont.TabIndex = 1;
            this.buttonCont.Text = "タッチ記録";
            this.buttonCont.UseVisualStyleBackColor = true;
            this.buttonCont.Click += new System.EventHandler(this.buttonCont_Click);
            // 
            // buttonTelHistory
            // 
            this.buttonTelHistory.Location = new System.Drawing.Point(430, 52);
            this.buttonTelHistory.Name = "buttonTelHistory";
            this.buttonTelHistory.Size = new System.Drawing.Size(150, 28);
            this.buttonTelHistory.TabIndex = 2;
            this.buttonTelHistory.Text = "着信履歴";
            this.buttonTelHistory.UseVisualStyleBackColor = true;
            this.buttonTelHistory.Click += new System.EventHandler(this.buttonTelHistory_Click);
            // 
            // buttonAllList
            // 
            this.buttonAllList.Location = new System.Drawing.Point(430, 86);
            this.buttonAllList.Name = "buttonAllList";
            this.buttonAllList.Size = new System.Drawing.Size(150, 28);
            this.buttonAllList.TabIndex = 3;
            this.buttonAllList.Text = "利用状況一覧";
            this.buttonAllList.UseVisualStyleBackColor = true;
            this.buttonAllList.Click += new System.EventHandler(this.buttonAllList_Click);
            // 
            // buttonAutoMailBody
            // 
            this.buttonAutoMailBody.Location = new System.Drawing.Point(430, 120);
            this.buttonAutoMailBody.Name = "buttonAutoMailBody";
            this.buttonAutoMailBody.Size = new System.Drawing.Size(150, 28);
            this.buttonAutoMailBody.TabIndex = 4;
            this.buttonAutoMailBody.Text = "自動送信メール文面";
            this.buttonAutoMailBody.UseVisualStyleBackColor = true;
            this.buttonAutoMailBody.Click += new System.EventHandler(this.buttonAutoMailBody_Click);
            // 
            // buttonContMail1
            // 
            this.buttonContMail1.Location = new System.Drawing.Point(590, 18);
            this.buttonContMail1.Name = "buttonContMail1";
            this.buttonContMail1.Size = new System.Drawing.Size(150, 28);
            this.buttonContMail1.TabIndex = 5;
            this.buttonContMail1.Tag = "1";
            this.buttonContMail1.Text = "タッチメール文面１";
            this.buttonContMail1.UseVisualStyleBackColor = true;
            this.buttonContMail1.Click += new System.EventHandler(this.buttonContMail_Click);
            // 
            // buttonContMail2
            // 
            this.buttonContMail2.Location = new System.Drawing.Point(590, 52);
            this.buttonContMail2.Name = "buttonContMail2";
            this.buttonContMail2.Size = new System.Drawing.Size(150, 28);
            this.buttonContMail2.TabIndex = 6;
            this.buttonContMail2.Tag = "2";
            this.buttonContMail2.Text = "タッチメール文面２";
            this.buttonContMail2.UseVisualStyleBackColor = true;
            this.buttonContMail2.Click += new System.EventHandler(this.buttonContMail_Click);
            // 
            // buttonContMail3
            // 
            this.buttonContMail3.Location = new System.Drawing.Point(590, 86);
            this.buttonContMail3.Name = "buttonContMail3";
            this.buttonContMail3.Size = new System.Drawing.Size(150, 28);
            this.buttonContMail3.TabIndex = 7;
            this.buttonContMail3.Tag = "3";
            this.buttonContMail3.Text = "タッチメール文面３";
            this.buttonContMail3.UseVisualStyleBackColor = true;
            this.buttonContMail3.Click += new System.EventHandler(this.buttonContMail_Click);
            // 
            // buttonContMail4
            // 
            this.buttonContMail4.Location = new System.Drawing.Point(590, 120);
            this.buttonContMail4.Name = "buttonContMail4";
            this.buttonContMail4.Size = new System.Drawing.Size(150, 28);
            this.buttonContMail4.TabIndex = 8;
            this.buttonContMail4.Tag = "4";
            this.buttonContMail4.Text = "タッチメール文面４";
            this.buttonContMail4.UseVisualStyleBackColor = true;
            this.buttonContMail4.Click += new System.EventHandler(this.buttonContMail_Click);
            // 
            // groupBoxApp
            // 
            this.groupBoxApp.Controls.Add(this.dataGridViewApp);
            this.groupBoxApp.Controls.Add(this.buttonAppTry);
            this.groupBoxApp.Controls.Add(this.buttonAppExec);
            this.groupBoxApp.Location = new System.Drawing.Point(12, 165);
            this.groupBoxApp.Name = "groupBoxApp";
            this.groupBoxApp.Size = new System.Drawing.Size(736, 330);
            this.groupBoxApp.TabIndex = 9;
            this.groupBoxApp.TabStop = false;
            this.groupBoxApp.Text = "アプリ";
            // 
            // dataGridViewApp
            // 
            this.dataGridViewApp.AllowUserToAddRows = false;
            this.dataGridViewApp.AllowUserToDeleteRows = false;
            this.dataGridViewApp.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewApp.Location = new System.Drawing.Point(10, 20);
            this.dataGridViewApp.Name = "dataGridViewApp";
            this.dataGridViewApp.RowHeadersVisible = false;
            this.dataGridViewApp.RowTemplate.Height = 21;
            this.dataGridViewApp.Size = new System.Drawing.Size(716, 260);
            this.dataGridViewApp.TabIndex = 0;
            // 
            // buttonAppTry
            // 
            this.buttonAppTry.Location = new System.Drawing.Point(520, 290);
            this.buttonAppTry.Name = "buttonAppTry";
            this.buttonAppTry.Size = new System.Drawing.Size(100, 28);
            this.buttonAppTry.TabIndex = 1;
            this.buttonAppTry.Text = "確認";
            this.buttonAppTry.UseVisualStyleBackColor = true;
            this.buttonAppTry.Click += new System.EventHandler(this.buttonAppTry_Click);
            // 
            // buttonAppExec
            // 
            this.buttonAppExec.Location = new System.Drawing.Point(626, 290);
            this.buttonAppExec.Name = "buttonAppExec";
            this.buttonAppExec.Size = new System.Drawing.Size(100, 28);
            this.buttonAppExec.TabIndex = 2;
            this.buttonAppExec.Text = "実行";
            this.buttonAppExec.UseVisualStyleBackColor = true;
            this.buttonAppExec.Click += new System.EventHandler(this.buttonAppExec_Click);
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(760, 507);
            this.Controls.Add(this.groupBoxCustomer);
            this.Controls.Add(this.buttonCont);
            this.Controls.Add(this.buttonTelHistory);
            this.Controls.Add(this.buttonAllList);
            this.Controls.Add(this.buttonAutoMailBody);
            this.Controls.Add(this.buttonContMail1);
            this.Controls.Add(this.buttonContMail2);
            this.Controls.Add(this.buttonContMail3);
            this.Controls.Add(this.buttonContMail4);
            this.Controls.Add(this.groupBoxApp);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "Form1";
            this.Text = "StaPo";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.Form1_FormClosed);
            this.groupBoxCustomer.ResumeLayout(false);
            this.groupBoxCustomer.PerformLayout();
            this.groupBoxApp.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewApp)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.GroupBox groupBoxCustomer;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox textBoxStapoId;
        private System.Windows.Forms.TextBox textBoxName;
        private System.Windows.Forms.TextBox textBoxTel;
        private System.Windows.Forms.TextBox textBoxMail;
        private System.Windows.Forms.Button buttonCont;
        private System.Windows.Forms.Button buttonTelHistory;
        private System.Windows.Forms.Button buttonAllList;
        private System.Windows.Forms.Button buttonAutoMailBody;
        private System.Windows.Forms.Button buttonContMail1;
        private System.Windows.Forms.Button buttonContMail2;
        private System.Windows.Forms.Button buttonContMail3;
        private System.Windows.Forms.Button buttonContMail4;
        private System.Windows.Forms.GroupBox groupBoxApp;
        private System.Windows.Forms.DataGridView dataGridViewApp;
        private System.Windows.Forms.Button buttonAppTry;
        private System.Windows.Forms.Button buttonAppExec;
    }
}
