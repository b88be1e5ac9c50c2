/*
 * Shows the incoming-call history in a read-only grid. Each record from DbTelHistory is matched to
 * a customer by phone number. Its time, number, customer name and hidden customer id become one
 * row, with blanks when no customer matches. Rows are sorted descending on the first column.
 * Choosing a row with the button or a double-click passes its customer id to the owning Form1
 * through pload_data.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace valtavex
{
    public partial class FormTelHistory : Form
    {
        /// <summary>
        /// Filled in load order with each row's customer id, or "-1" when the number matched no
        /// customer; it is not reordered when the grid is sorted.
        /// </summary>
        List<string> tblbk = new List<string>();    // idのバックアップ。

        private BindingList<TblTelHistory> tbls = new BindingList<TblTelHistory>();

        public FormTelHistory()
        {
            InitializeComponent();

            // 表示カラムの設定。
            this.dataGridViewTelHistory.AutoGenerateColumns = true;

            // The four columns are added by hand, so each Rows.Add below must pass values in this
            // order: time, number, name, id.
            DataGridViewTextBoxColumn c1 = new DataGridViewTextBoxColumn();
            c1.HeaderText = "着信日時";
            DataGridViewTextBoxColumn c2 = new DataGridViewTextBoxColumn();
            c2.HeaderText = "TEL番号";
            DataGridViewTextBoxColumn c3 = new DataGridViewTextBoxColumn();
            c3.HeaderText = "名前";
            DataGridViewTextBoxColumn c4 = new DataGridViewTextBoxColumn();
            c4.HeaderText = "ID";
            this.dataGridViewTelHistory.Columns.Add(c1);
            this.dataGridViewTelHistory.Columns.Add(c2);
            this.dataGridViewTelHistory.Columns.Add(c3);
            this.dataGridViewTelHistory.Columns.Add(c4);

            this.dataGridViewTelHistory.ReadOnly = true;
            this.dataGridViewTelHistory.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.dataGridViewTelHistory.AllowUserToAddRows = false;

            DbCustomer dbcus = new DbCustomer();
            TblCustomer tblcus;

            // ファイルの読み込み。
            DbTelHistory dbTelHistory = new DbTelHistory();
            List<TblTelHistory> histories = dbTelHistory.loadData();

            // 顧客データを検索。

            tblbk.Clear();
            this.dataGridViewTelHistory.Rows.Clear();
            foreach (TblTelHistory t in histories)
            {
                tblcus = dbcus.loadDataByTelNumber(t.tel);
                // When no customer matches, name and id are left empty, and the row handlers below
                // treat an empty id as nothing to open.
                if (tblcus==null)
                {
                    tblbk.Add("-1");
                    this.dataGridViewTelHistory.Rows.Add(
                        t.call_datetime,
                        t.tel,
                        "",
                        ""
                        );

                }
                else
                {
                    tblbk.Add(tblcus.id);
                    this.dataGridViewTelHistory.Rows.Add(
                        t.call_datetime,
                        t.tel,
                        tblcus.name,
                        tblcus.id
                        );

                }
            }
            // Sorting after filling reorders the grid rows by the first column's cell values, in
            // descending order.
            this.dataGridViewTelHistory.Sort(this.dataGridViewTelHistory.Columns[0], ListSortDirection.Descending);

            // セルの大きさ設定。
            this.dataGridViewTelHistory.Columns[0].Width = 180;
            this.dataGridViewTelHistory.Columns[1].Width = 150;
            this.dataGridViewTelHistory.Columns[2].Width = 150;
            // The id column stays hidden but is still read by column index 3 in both handlers.
            this.dataGridViewTelHistory.Columns[3].Visible = false;

            // フォント設定。
            this.dataGridViewTelHistory.Font = new Font("", 11);
        }

        //ここから下が追加した機能のコード
        private void button1_Click(object sender, EventArgs e)
        {
            // Opens the current row's customer. The hidden id must be non-empty, and the form's
            // Owner must be a Form1, or the cast and call throw.
            if (this.dataGridViewTelHistory.CurrentRow == null)
            {
                return;
            }

            string tmp = dataGridViewTelHistory[3, this.dataGridViewTelHistory.CurrentRow.Index].Value.ToString();

            if (tmp == "")
            {
                MessageBox.Show("データが存在しません", "呼出エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            
            if (this.dataGridViewTelHistory.CurrentRow != null)
            {
                ((Form1)this.Owner).pload_data(tmp);
            }
        }

        /// <summary>
        /// Does the same as the button, so a double-click anywhere, even on a header, acts on the
        /// current row.
        /// </summary>
        private void dataGridViewTelHistory_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if (this.dataGridViewTelHistory.CurrentRow == null)
            {
                return;
            }

            string tmp = dataGridViewTelHistory[3, this.dataGridViewTelHistory.CurrentRow.Index].Value.ToString();

            if (tmp == "")
            {
                MessageBox.Show("データが存在しません", "呼出エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            if (this.dataGridViewTelHistory.CurrentRow != null)
            {
                ((Form1)this.Owner).pload_data(tmp);
            }

        }

        private void dataGridViewTelHistory_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {

        }
    }
}
