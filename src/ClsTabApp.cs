/*
 * Lists the app definition .ini files from MmDef's app directory in a DataGridView, decides for
 * each whether it may run now, and runs the checked ones as mail campaigns to customers. tabSetup
 * must run first, since every other method reads cells by position: 0 checkbox, 1 status, 2 title,
 * 3 author, 4 hidden file path. tabDisp fills the grid and sets executableFlg, which execApp
 * checks before calling execApp1 for each checked row. execApp1 narrows customers by the file's
 * CONDITION lines and builds the mail from SUBJECT and MAILBODY. It then either previews the
 * result in an MmHtml page or sends it, stamps EXEC_DATETIME and saves promotion and coupon
 * records.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using System.IO;
using System.Drawing;

namespace valtavex {
  class ClsTabApp {

    private DataGridView   dgv ;

    //メール送信用
    private ClsSendMail sendMail  ;
 
    /// <summary>
    /// True only if tabDisp added at least one checked, runnable row. execApp refuses to run while
    /// it is false, so its value reflects the last tabDisp, not later checkbox changes.
    /// </summary>
    private bool          executableFlg  ;

    /// <summary>
    /// Created only by execApp when tryFlg is true. mailTry writes to it and expects it to exist
    /// already.
    /// </summary>
    private MmHtml html ;
    /// <summary>
    /// Starts true, so every run is a preview until setTryFlg(false) is called: no mail is sent and
    /// nothing is saved.
    /// </summary>
    private bool   tryFlg  = true ;

    //
    // コンストラクタ
    public ClsTabApp(DataGridView dgv)  {
      this.dgv  =   dgv ;
      sendMail  =   new ClsSendMail();
    }

    public void setTryFlg(bool flg){
      this.tryFlg  =  flg ;
    }


    //
    // タブセットアップ
    public void tabSetup(){
      dgv.AutoGenerateColumns   =   true      ;
      dgv.AllowUserToAddRows    =   false     ;

      DataGridViewCheckBoxColumn ovcb     =   new DataGridViewCheckBoxColumn() ;
      DataGridViewTextBoxColumn  ovtxt1   =   new DataGridViewTextBoxColumn()  ;
                                 ovtxt1.HeaderText    =   "アプリタイトル"     ;
      DataGridViewTextBoxColumn  ovtxt2   =   new DataGridViewTextBoxColumn()  ;
                                 ovtxt2.HeaderText    =   "作成者"             ;
      DataGridViewTextBoxColumn  ovtxt3   =   new DataGridViewTextBoxColumn()  ;
                                 ovtxt3.HeaderText    =   "ファイル"           ;
      DataGridViewTextBoxColumn  ovtxt4   =   new DataGridViewTextBoxColumn()  ;
                                 ovtxt4.HeaderText    =   "実行状況"           ;

      // The order added here fixes the cell indexes used by tabDisp's Rows.Add calls and by
      // execApp.
      dgv.Columns.Add( ovcb    )  ;
      dgv.Columns.Add( ovtxt4  )  ;
      dgv.Columns.Add( ovtxt1  )  ;
      dgv.Columns.Add( ovtxt2  )  ;
      dgv.Columns.Add( ovtxt3  )  ;

      int ii  =  0  ;
      dgv.Columns[ii].ReadOnly  =   false  ;  ii++ ;
      dgv.Columns[ii].ReadOnly  =   true   ;  ii++ ;
      dgv.Columns[ii].ReadOnly  =   true   ;  ii++ ;
      dgv.Columns[ii].ReadOnly  =   true   ;  ii++ ;
      // ii is not advanced after this ReadOnly, so the Visible line below hides the same column,
      // the file path at index 4.
      dgv.Columns[ii].ReadOnly  =   true   ;  

      dgv.Columns[ii].Visible   =   false  ;  ii++ ;

      ii  =   0  ;
      // Widths are set for the four visible columns only; the hidden path column keeps its
      // default.
      dgv.Columns[ii].Width  =   30   ;  ii++ ;
      dgv.Columns[ii].Width  =   100  ;  ii++ ;
      dgv.Columns[ii].Width  =   250  ;  ii++ ;
      dgv.Columns[ii].Width  =   350  ;  ii++ ;

      dgv.Font    =   new Font( dgv.Font.Name , 12 ) ;
    }


    //
    // タブ表示

    public void tabDisp(){
      MmDef         mmDef    =   new MmDef()       ;
      DbAppIni      dbAppIni =   new DbAppIni()    ;

      // 今日の日付を取得し、年月日の文字列にする
      //  IniファイルのEXEC_DATETIMEの年月日の文字列と比較するため
      DateTime now = DateTime.Now ;
      // EXEC_DATETIME is saved by execApp1 as yyyy.MM.dd HH:mm:ss, so its first ten characters
      // compare directly with this string.
      string todayYmdDot = now.ToString("yyyy.MM.dd") ;

      // テンプレート格納ディレクトリがなければ作成する
      if( !Directory.Exists( mmDef.MM_PATH_APP_DIR ) ){
        Directory.CreateDirectory( mmDef.MM_PATH_APP_DIR ) ;
      }

      // Only *.ini files are considered. Throughout the loop, an empty list from loadAttr is
      // treated as an absent attribute.
      string[] fileNames    =   Directory.GetFiles( mmDef.MM_PATH_APP_DIR + @"/" , "*.ini" )  ;
      
      // 一旦クリアする
      dgv.Rows.Clear();

      // 実行可能なアプリが存在するかどうかを調べるフラグ
      // （全てのアプリ要修正で実行不可の場合があるため）
      executableFlg   =   false ;

      // 投入可能なアプリがある場合、「投入する」チェックボックスをオンにする
      //
      // 投入可能か否かは下記条件で判断する
      //
      //  ・APIバージョン……………………システムのバージョン以下の場合OK
      //  ・終了期日…………………………設定がない場合はOK
      //                               システム日付で終了期日を過ぎていない場合OK
      //  ・実行可能状態………………………要修正の場合NG
      //  ・投入タイミング……………………＝"ONCE"の場合
      //                                       前回の投入日時が空欄でなければ投入しない  
      //  ・投入タイミング……………………＝"ONCEADAY"の場合
      //                                       前回の投入日付とシステム日付を比較し、
      //                                       等しい場合は投入しない
      try{
        // Any exception for a file, such as a malformed version or date, ends the whole listing
        // with one generic dialog. Rows already added stay in the grid.
        foreach( var fileName in  fileNames ){
          // このアプリが実行可能なバージョンのものか調べる
          List<string>  apiVersion  =   dbAppIni.loadAttr( fileName  ,  "API_VERSION" )  ;
          int appVersion ;
          // Versions are packed as major*10000 + minor*100 + patch, for example 2.0.1 gives 20001,
          // which is also the value assumed when API_VERSION is absent.
          if( apiVersion.Count == 0 ){
            appVersion  =   20001 ;
          }else{
            string[] appVer  =   apiVersion[0].Split( '.' ) ;
            appVersion  =   int.Parse( appVer[0] ) * 10000 + int.Parse( appVer[1] ) * 100 + int.Parse( appVer[2] ) ;
          }
          DbSettings dbSettings  =   new DbSettings() ;
          string[] sysVer  =   dbSettings.loadSettings( "version" ).Split( '.' ) ;
          // The system version string has one extra leading field, so fields 1 to 3 are packed.
          // For example, a value whose last three fields are 2.1.5 gives 20105, and apps packed at
          // 20105 or lower are listed.
          int sysVersion   =   int.Parse( sysVer[1] ) * 10000 + int.Parse( sysVer[2] ) * 100 + int.Parse( sysVer[3] ) ;

          // An app newer than the system gets no row at all.
          if( appVersion <= sysVersion ){
            List<string>  title               =   dbAppIni.loadAttr( fileName  ,  "TITLE"          )  ;  // アプリのタイトル
            List<string>  author              =   dbAppIni.loadAttr( fileName  ,  "AUTHOR"         )  ;  // 作成者
            List<string>  send                =   dbAppIni.loadAttr( fileName  ,  "TIMING"         )  ;  // 投入タイミング
            List<string>  execDateTime        =   dbAppIni.loadAttr( fileName  ,  "EXEC_DATETIME"  )  ;  // 前回の投入日時
            List<string>  expiryDate          =   dbAppIni.loadAttr( fileName  ,  "EXPIRY_DATE"    )  ;  // 終了期日

            string lastExecDate   =   "" ;  // 前回の投入日時の年月日部分
            //  前回の投入日時情報が存在する場合のみ
            if( execDateTime.Count != 0 ){
              // Keeps the yyyy.MM.dd part. A stored value shorter than ten characters throws here
              // and ends the listing.
              lastExecDate  =   (execDateTime[0]).Substring(0, 10);  // 前回実行日を年月日文字列にする。
            }

            // タイトルと作成者が存在する場合、処理を進める
            // 終了日が設定されている場合
            if( title.Count != 0 && author.Count != 0 ){
              if( expiryDate.Count != 0 ){
                DateTime expiry   =   DateTime.Parse( expiryDate[0] ).Date ;  // 終了期日
                // expiry is midnight while now carries the time, and TimeSpan.Days truncates
                // toward zero. On the expiry day at 14:00 the span is -14 hours, Days is 0, and
                // the app stays listed. A day later it is -38 hours, Days is -1, and the file is
                // skipped.
                TimeSpan elapsed  =   expiry - now ;  // システム日時と終了期日との差
                if( elapsed.Days < 0 ){
                  continue;
                }
              }
              // 実行できないアプリは要修正として表示する
              if( !dbAppIni.isExecutable( fileName ) ){
                dgv.Rows.Add( false , "要修正" , title[0] , author[0] , fileName ) ;
                dgv.Rows[ dgv.Rows.Count - 1 ].ReadOnly  =   true  ;
                continue;
              }
              // 投入タイミングが存在し、前回の投入日時が存在し、"ONCEADAY"の場合
              if( send.Count != 0 && execDateTime.Count != 0 && send[0].Trim().Equals("ONCEADAY") ){
                // 前回の実行日とシステム日付を比較して等しかった場合
                if( todayYmdDot.Equals( lastExecDate ) ){
                  dgv.Rows.Add( false , lastExecDate , title[0] , author[0] , fileName ) ;
                  dgv.Rows[ dgv.Rows.Count - 1 ].ReadOnly  =   true  ;
                }else{   // 前回の実行日とシステム日付が等しくなかった場合
                  dgv.Rows.Add( true  ,    ""        , title[0] , author[0] , fileName ) ;
                  executableFlg   =   true ;
                }
              }else
              if( send.Count != 0 && execDateTime.Count != 0 && send[0].Trim().Equals("ONCE") ){
                  dgv.Rows.Add( false , lastExecDate , title[0] , author[0] , fileName ) ;
                  dgv.Rows[ dgv.Rows.Count - 1 ].ReadOnly  =   true  ;
              }else{
                dgv.Rows.Add( true , lastExecDate , title[0] , author[0] , fileName ) ;
                executableFlg   =   true ;
              }
            }
          }
        }
      }catch(Exception e){
        string aMsg =   e.Message ;
        MessageBox.Show( "アプリ定義ファイルに何らかの問題があります。アプリの開発元に確認してください。" , "アプリ設定ファイルエラー" , MessageBoxButtons.OK , MessageBoxIcon.Information ) ;
      } 
    }


    //
    // アプリ実行は、チェックボックスがONしているものについて行う

    public void execApp( DataGridView dgv ){
      // 実行可能なアプリが存在しない場合
      if( !this.executableFlg ){
        // This checks the flag from the last tabDisp. If every row has since been unchecked, that
        // case is caught after the loop through the local sendMail.
        MessageBox.Show( "実行可能なアプリが存在しません。" , "実行されません" , MessageBoxButtons.OK , MessageBoxIcon.Information ) ;
        return;
      }

      // 実行可能なアプリが存在するため、実行処理に移る

      // HTML用
      if( tryFlg ){
        // One preview page per run collects a section for each checked app.
        html  =   new MmHtml( "アプリ実行確認 | メール送信先一覧" ) ;
      }

      Boolean rchk           =   false   ;
      int rcount  =  dgv.RowCount   ;
      // This local shadows the sendMail field and only records whether any row was checked.
      bool sendMail   =   false ;
      for( int ii = 0; ii < rcount ; ii++ ){
        // Cell 0 is the checkbox. Convert.ToBoolean gives false for a null cell value.
        rchk   =   Convert.ToBoolean( dgv.Rows[ii].Cells[0].Value )     ;
        if( rchk ){
          if( tryFlg ){
            html.setTitle( "■アプリタイトル：" + Convert.ToString( dgv.Rows[ii].Cells[2].Value ) ) ;
            html.setText( "アプリ作成者：" + Convert.ToString( dgv.Rows[ii].Cells[3].Value ) + "<br />" )  ;
          }
          try {
            // Cell 4 is the hidden .ini path. An exception from any app shows a dialog and returns
            // at once, so later checked apps are not run and no preview or grid refresh follows.
            execApp1( Convert.ToString( dgv.Rows[ii].Cells[4].Value ) )  ;
          } catch( Exception ex){
            MessageBox.Show( "メール送信中にエラーが発生しました。" + ex.Message , "メール送信エラー" , MessageBoxButtons.OK , MessageBoxIcon.Information ) ;
            return;
          }
          if( tryFlg ){
            html.setText( "<br /><br />" )  ;
          }
          sendMail   =   true ;
        }
      }

      if( !sendMail ){
        MessageBox.Show( "選択されたアプリが存在しません。" , "実行されません" , MessageBoxButtons.OK , MessageBoxIcon.Information ) ;
        return;
      }

      // In preview mode the collected page is shown. After a real run the grid is rebuilt, so the
      // new EXEC_DATETIME updates the status column and checkboxes.
      if( tryFlg ){
        html.setText( "<br /><br />" )  ;
        html.dispTable() ;
      }else{
        tabDisp() ;
      }

    }


    //
    // アプリ実行
    public void execApp1( string filename ){
      DateTime         today         =   DateTime.Now ;       //システム日付時間格納
      string           exec_date_time        ;

      DbCustomer       dbCust        =   new DbCustomer()  ;  // 顧客テーブル関連
      DbAppIni         dbAppIni      =   new DbAppIni()    ;  // アプリ定義ファイル関連
      List<string>     list1         ;                        // 検索条件群格納
      string[]         buf           ;

      // 送信先の顧客を取得する
      List<TblCustomer> customers  =   dbCust.loadAllDataMail() ;
      
      // appid[0] is read unconditionally below when the id is built, so the file needs an APPID
      // entry.
      List<string>  appid            =   dbAppIni.loadAttr( filename  ,  "APPID" )  ;

      string[]      mailType1        ;
      string        couponId         =   "" ;
      string        limitDate        =   "" ;
      bool          couponFlg        =   false ;
      List<string>  vbuf             =   dbAppIni.loadAttr( filename  ,  "MAILTYPE" ) ;
      // MAILTYPE is KIND:LIMIT, and the part after the colon becomes limitDate. Its presence
      // appends the coupon footer whatever the kind. When it is absent, kind MAIL is assumed and
      // limitDate stays empty.
      if( vbuf.Count != 0 ){
        mailType1       =   vbuf[0].Split( ':' ) ;
        limitDate       =   mailType1[1] ;
        couponFlg       =   true ;
      }else{
        mailType1       =   ("MAIL:9999/99/99").Split( ':' ) ;
        couponFlg       =   false ;
      }
      // The id is COUP or MAIL, then the run time as yyyyMMddHHmmss, then -APL and the APPID. It
      // is used both in the mail footer and as the promotion and coupon key.
      exec_date_time  =   today.ToString( "yyyyMMddHHmmss" ) ;
      if( mailType1[0].Trim().Equals( "COUPON" ) ){
        couponId        =   "COUP" + exec_date_time + "-APL" + appid[0] ;
      }else{
        couponId        =   "MAIL" + exec_date_time + "-APL" + appid[0] ;
      }

      // Each CONDITION line is NAME:VALUE and narrows customers in turn. Only ELAPS_DAY_EQ is
      // acted on, and any other name leaves the list unchanged.
      list1           =   dbAppIni.loadAttr( filename  ,  "CONDITION" ) ;
      if( list1.Count != 0 ){
        foreach(var list1val in list1){
          buf   =   list1val.Split(':') ;
          switch( buf[0] ){
            case "ELAPS_DAY_EQ":
              customers   =   exec_elaps_day( customers , int.Parse( buf[1] ) ) ;
              break;
          }
        }
      }

      List<string>  tlist    =   dbAppIni.loadAttr( filename  ,  "SUBJECT"  )  ; // タイトル
      List<string>  mlist    =   dbAppIni.loadAttr( filename  ,  "MAILBODY" )  ; // メール文章
     
      string mm   =  "" ;
      string mbackup = "" ;
      // Without both SUBJECT and MAILBODY, nothing is sent, previewed or saved. Only the first
      // SUBJECT value is used.
      if( tlist.Count != 0 && mlist.Count != 0 ){
        foreach( var mval in mlist ){
          mm   +=  mval + System.Environment.NewLine ; 
        }
        // mbackup holds the body before the coupon footer; this is what the promotion record
        // stores.
        mbackup   =   mm ;
        if( couponFlg ){
          mm+=  System.Environment.NewLine + System.Environment.NewLine +
                "クーポンID：" + couponId + System.Environment.NewLine +
                "本メールの有効期限：" + limitDate ;
        }
        if( !tryFlg ){
          mail( customers , tlist[0] , mm )  ;

          // EXEC_DATETIME is written only after mail returns, in the format that tabDisp slices to
          // a date.
          exec_date_time   =   today.ToString( "yyyy.MM.dd HH:mm:ss" ) ;
         
          dbAppIni.saveAttr( filename , "EXEC_DATETIME" , exec_date_time ) ;

          // promotionテーブルへ格納する
          DbPromotion dbPromotion   =   new DbPromotion() ;
          TblPromotion tblPromotion =   new TblPromotion() ;
          
          string bufstr     =   "" ;
          // Non-empty CONDITION lines are joined with no separator into the promotion's condition.
          if( list1.Count != 0 ){
            foreach( var b1 in list1 ){
              if( !b1.Equals("") ){
                bufstr  +=  b1 ;
              }
            }
          }
          tblPromotion.condition    =   bufstr ;
          tblPromotion.title        =   tlist[0] ;
          tblPromotion.body         =   mbackup ;
          string ss                 =   "" ;
          tblPromotion.id           =   couponId ;
          tblPromotion.limit_date   =   limitDate ;

          DbCoupon dbCoupon         =   new DbCoupon() ;
          // target lists every selected customer id followed by ';', including customers that mail
          // skipped for an empty address. A coupon row is saved per customer only when the kind is
          // COUPON.
          foreach( var customer in customers ){
            ss  =  ss + customer.id + ";" ;
            // クーポン発生の場合
            if( mailType1[0].Trim().Equals( "COUPON" ) ){
              dbCoupon  =   new DbCoupon() ;
              TblCoupon tblCoupon  =   new TblCoupon() ;

              tblCoupon.id         =   customer.id ;
              tblCoupon.coupon_no  =   couponId ;
              tblCoupon.limit_date =   limitDate ;
              dbCoupon.saveData( tblCoupon ) ;
            }
          }
          tblPromotion.target       =   ss ;
          dbPromotion.saveData( tblPromotion ) ;
        }else{
          // Preview mode writes the subject, body and recipient table into the page that execApp
          // created.
          mailTry( customers , tlist[0] , mm ) ;
        }
      }
    }


    //
    // elaps_day=n
    //   送信日 - 発行日 = n
    //    -> 送信日が発行日付上n日後であるもの
    public List<TblCustomer> exec_elaps_day( List<TblCustomer> orgs , int elaps_day ){
      // 返却用リスト
      List<TblCustomer>   rets  =   new List<TblCustomer>() ;
      DateTime today;  // 今日日付
      TimeSpan span;
      DateTime initialDate;
      int      days;

      // Both sides are reduced to dates, so the time of day does not matter. For example, an
      // initial_date three days before today matches elaps_day 3.
      DateTime now          =  DateTime.Now ;
      today   =   now.Date ;

      foreach( var row in orgs ){
        // Customers with a null or empty initial_date are dropped. A value is parsed with "
        // 00:00:00" appended, so it must hold a date only.
        if( row.initial_date != null && !row.initial_date.Equals("")){
          initialDate   =   DateTime.Parse( row.initial_date + " 00:00:00" ).Date ;
          span   =   today - initialDate ;
          days   =   span.Days ;
          if( days == elaps_day ){
            rets.Add( row )  ;
          }
        }
      }
      return rets;
    }
    //
    // 顧客へメールを送信する
    public void mail( List<TblCustomer> tbls , string subject , string bodys ){
      string   wk;
      OnlineCoupon   onl     =   new OnlineCoupon() ;
      // The text from OnlineCoupon.getCmByLic is appended to every body sent.
      string   cm      =  onl.getCmByLic() ;
      foreach( var val in tbls ){
        // Only @CUST_NAME@ is replaced here, falling back to the address when the name is empty.
        // sendMail passes the body on unchanged, so replaceSystemVal's URL substitution does not
        // apply on this path.
        if( !val.name.Equals("") ){
          wk    =  bodys.Replace( "@CUST_NAME@" , val.name ) ;
        }else{
          wk    =  bodys.Replace( "@CUST_NAME@" , val.mail_address ) ;
        }
// メール送信
        if( val.mail_address != "" ){
			sendMail.sendMail( val.mail_address , subject , wk + cm );
        }
      }
	}
    //
    // 送信内容と送信先を確認用に表示する
    public void mailTry( List<TblCustomer> tbls , string subject , string bodys ){
      OnlineCoupon   onl      =   new OnlineCoupon() ;
      string   cm       =  onl.getCmByLic() ;
      
      int    displayCount  =   1  ;

      string[] title  =   { 
        "No" , "メールアドレス" , "ＩＤ" , "　会員Ｎｏ　" , "氏名"
      } ;

      string[]   plist    =   new string[5]  ;

      html.setText( "Subject：" + subject ) ;
      // The body, plus the same appended text as mail uses, is shown with each newline turned into
      // <br />.
      html.setText( "メール本文：<br>---------------------------------------- ここから ----------------------------------------<br><br>" + (bodys+cm).Replace( System.Environment.NewLine , "<br />") + "<br>---------------------------------------- ここまで ----------------------------------------" ) ;
      html.openTable() ;
      html.setTableTitle( title ) ;
      foreach( var customer in tbls ){
        // Customers without an id or address are left out, and the No column counts only the rows
        // listed.
        if( customer.id == "" || customer.mail_address.Equals("") ){
          continue ;
        }
        plist[0]  =   displayCount.ToString() ;
        plist[1]  =   customer.mail_address ;
        plist[2]  =   customer.id ;
        plist[3]  =   customer.stapoid ;
        plist[4]  =   customer.name ;
        // The same plist array is refilled for every row before it is handed to setTableData.
        html.setTableData( plist ) ;

        displayCount++  ;
      }
      html.setText( "<br /><br />" ) ;
      html.closeTable() ;
    }
  }

}
