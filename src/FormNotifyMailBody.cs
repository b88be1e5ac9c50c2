/*
 * Edits the automatic notification mail text. The constructor loads it through DbAutoMailBody into
 * a multiline box. Save writes the box back to MmDef's file and closes the form; cancel just
 * closes.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace valtavex
{
  public partial class FormNotifyMailBody : Form {

    //
    // コンストラクタ
    public FormNotifyMailBody() {
      InitializeComponent();


      // 編集用の自動送信メール文面ファイルを読み込んで、画面に表示する
      DbAutoMailBody    dbAutoMailBody  =   new DbAutoMailBody() ;

      string autoMailBody  =  dbAutoMailBody.getAutoMailBody();

      textBoxNotifyMailBody.Text = autoMailBody;

    }

    /// <summary>
    /// 保存
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void button1_Click(object sender, System.EventArgs e) {

      string[]     buf;
      int iBuf  =  0;
      MmDef    mmDef    =   new MmDef()   ;
      MmCrypt  mmCrypt  =   new MmCrypt() ;
      
      Encoding sjis   =   Encoding.GetEncoding( "Shift_JIS" );
      buf             =   textBoxNotifyMailBody.Lines ;
      int cntx        =   buf.Length ;
      // The file is overwritten in Shift_JIS. Each text-box line is encrypted on its own with
      // MmDef's key and written as one line, so a line's break is never part of the encrypted
      // text.
      StreamWriter  sw      =  new StreamWriter( mmDef.MM_PATH_AUTO_MAIL_BODY , false , sjis ) ;
      for(iBuf=0;iBuf < cntx ; iBuf++ ){
        sw.WriteLine( mmCrypt.crypt( mmDef.getSkey() , buf[iBuf] ) ) ;
      }
      sw.Close() ;
      this.Close();
    }

		/// <summary>
    /// キャンセル
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void button2_Click(object sender, System.EventArgs e) {
      // Closes without writing, so the file keeps its previous content.
      this.Close() ;
    }
  }
}
