/*
 * Mail body editor: the constructor loads the text for the given file through DbMailBody into the
 * text box, Save writes it back and Cancel just closes the form. The file name passed in is kept
 * and reused as the save target.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.IO;

namespace valtavex {    
    public partial class FormEditMailBody : Form {
        String filename;

        public FormEditMailBody(string filename) {
            this.filename = filename;
            InitializeComponent();
            DbMailBody mb = new DbMailBody();
            String bodytext = mb.getMailBody(this.filename);
            this.textBoxEditMailBody.Text = bodytext;
        }

        /// <summary>
        /// Each text box line is passed through crypt.crypt with the key from getSkey and written
        /// on its own line in Shift_JIS, overwriting the file, before the form closes.
        /// </summary>
        private void button1_Click(object sender, EventArgs e) {
            String[] lines;
            int i = 0;
            MmDef mmDef = new MmDef();
            MmCrypt crypt = new MmCrypt();
            System.Text.Encoding enc = System.Text.Encoding.GetEncoding("Shift_JIS");
            lines = textBoxEditMailBody.Lines;
            int lnum = lines.Length;
            // 暗号化してファイルに書き出し
            StreamWriter sw = new StreamWriter(filename, false, enc);
            for (i = 0; i < lnum; i++) {
                sw.WriteLine(crypt.crypt(mmDef.getSkey(), lines[i]));
            }
            sw.Close();
            Close();
        }

        private void button2_Click(object sender, EventArgs e) {
            Close();
        }
    }
}
