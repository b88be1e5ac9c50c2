/*
 * Sends notification mail through MmMail, using SMTP and POP settings read from DbSettings, most
 * of which pass through mmCrypt.decrypt with MmDef's local key. Each of the three send methods
 * reloads these settings on every call and configures one MmMail object. Each one uses the
 * "mailAddress" setting as the sender. sendMail2 and sendNormalMail work on customer records and
 * personalise the body for each customer through replaceSystemVal, which fills in the name and a
 * my-page URL. sendMail sends one body, unchanged, to one address.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace valtavex {
  class ClsSendMail {
    // コンストラクタ
    public ClsSendMail()  {
    }

    //
    // メールを送信する

    public void sendMail2( List<TblCustomer> lists , string title , string body ){
      MmCrypt  mmCrypt       =   new MmCrypt()    ;
      MmDef    mmDef         =   new MmDef()      ;
      DbSettings dbSettings  =   new DbSettings() ;

      // Server, user, password and sender address are decrypted with MmDef's local key. Ports and
      // the two option flags are read as plain strings.
      string  smtpUser       =   mmCrypt.decrypt( mmDef.MM_SKEY_LOCAL_PASSWD , dbSettings.loadSettings("smtpUserid")    )   ;
      string  smtpPasswd     =   mmCrypt.decrypt( mmDef.MM_SKEY_LOCAL_PASSWD , dbSettings.loadSettings("smtpPasswd" )   )   ;
      string  smtpServer     =   mmCrypt.decrypt( mmDef.MM_SKEY_LOCAL_PASSWD , dbSettings.loadSettings("smtpServer" )   )   ;
      string  popServer      =   mmCrypt.decrypt( mmDef.MM_SKEY_LOCAL_PASSWD , dbSettings.loadSettings("popServer" )    )   ;
      string  smtpPort       =   dbSettings.loadSettings("smtpPort");
      string  popPort        =   dbSettings.loadSettings("popPort");
      string  mailAddress    =   mmCrypt.decrypt( mmDef.MM_SKEY_LOCAL_PASSWD , dbSettings.loadSettings("mailAddress" ) )   ;
      string  needPopAuth    =   dbSettings.loadSettings("needPopAuth");    // POP before SMTPオプション
      string  needSSL        =   dbSettings.loadSettings("needSSL");    //SMTPTLS オプション

      // メール送信
      string      target  ;
      MmMail      mail    =   new MmMail() ;
      // One MmMail instance serves the whole loop and gets its server info again for each
      // recipient. The POP and SSL setters are only ever called with true here.
      foreach( var tbl in lists ){
        target  =   tbl.mail_address ;
        // メールアドレスが入力されており メール通知フラグがtrueの者に対してのみ送信する
        if( target != ""  &&  tbl.notifyMailFlg == "1" ){
          mail.setSmtpServerInfo( smtpServer , smtpUser , smtpPasswd ) ;
          mail.setPopServerInfo( popServer , smtpUser , smtpPasswd ) ;
          // Only the exact string "1" turns on POP-before-SMTP. Any other value leaves the mail
          // object as it is.
          if( needPopAuth.Equals("1") ){
            mail.setPopFlg( true ) ;
          }
          if( needSSL.Equals("1") ){
            mail.setNeedSSL( true );
          }
          // An empty port string skips the setter. A non-empty one goes through int.Parse, so a
          // non-numeric value throws out of this method and stops the remaining sends.
          if( smtpPort != "" ){
            mail.setSmtpPort( int.Parse( smtpPort ) ) ;
          }
          if( popPort != "" ){
            mail.setPopPort( int.Parse( popPort ) ) ;
          }
          // おまじない置換
          string customBody  =   replaceSystemVal( tbl ,  body ) ;
          // The caller's body is passed fresh for each customer, so each recipient's placeholders
          // are filled from their own record.
          mail.send( mailAddress , target , title , customBody )  ;
        }
      }
    }


    // 指定顧客にメール送信　通知メール機能
    public void sendNormalMail( List<string> lists , string title , string body_original ){
      MmCrypt  mmCrypt       =   new MmCrypt()    ;
      MmDef    mmDef         =   new MmDef()      ;
      DbSettings dbSettings  =   new DbSettings() ;

      string  smtpUser       =   mmCrypt.decrypt( mmDef.MM_SKEY_LOCAL_PASSWD , dbSettings.loadSettings("smtpUserid")    )   ;
      string  smtpPasswd     =   mmCrypt.decrypt( mmDef.MM_SKEY_LOCAL_PASSWD , dbSettings.loadSettings("smtpPasswd" )   )   ;
      string  smtpServer     =   mmCrypt.decrypt( mmDef.MM_SKEY_LOCAL_PASSWD , dbSettings.loadSettings("smtpServer" )   )   ;
      string  popServer      =   mmCrypt.decrypt( mmDef.MM_SKEY_LOCAL_PASSWD , dbSettings.loadSettings("popServer" )    )   ;
      string  smtpPort       =   dbSettings.loadSettings("smtpPort");
      string  popPort        =   dbSettings.loadSettings("popPort");
      string  mailAddress    =   mmCrypt.decrypt( mmDef.MM_SKEY_LOCAL_PASSWD , dbSettings.loadSettings("mailAddress" ) )   ;
      string  needPopAuth    =   dbSettings.loadSettings("needPopAuth");    // POP before SMTPオプション
      string  needSSL        =   dbSettings.loadSettings("needSSL");    //SMTPTLS オプション

      string target ;

      DbCustomer dbCustomer  =   new DbCustomer() ;
      TblCustomer tbl    ;

      // メール送信
      MmMail mail    =   new MmMail() ;
      string body;
      // Each entry is a customer key. The record is loaded and decrypted through DbCustomer one at
      // a time, then filtered by the same address and flag rule as sendMail2.
      foreach( var itm in lists ){
        tbl     =   dbCustomer.loadWithDecrypt( itm ) ;
        target  =   tbl.mail_address ;
        // メールアドレスが入力されており メール通知フラグがtrueの者に対してのみ送信する
        if( target != ""  &&  tbl.notifyMailFlg == "1"){
          mail.setSmtpServerInfo( smtpServer , smtpUser , smtpPasswd ) ;
          mail.setPopServerInfo( popServer , smtpUser , smtpPasswd ) ;
          if( needPopAuth.Equals("1") ){
            mail.setPopFlg( true ) ;
          }
          if( needSSL.Equals("1") ){
            mail.setNeedSSL( true );
          }
          if( smtpPort != "" ){
            mail.setSmtpPort( int.Parse( smtpPort ) ) ;
          }
          if( popPort != "" ){
            mail.setPopPort( int.Parse( popPort ) ) ;
          }
          // body is reset from body_original before substitution, so one customer's name and URL
          // never carry over to the next.
          body  =   body_original ;
          // おまじない置換
          body  =   replaceSystemVal( tbl ,  body ) ;
          mail.send( mailAddress , target , title , body )  ;
        }    
      }
    }
    //
    // メールを送信する
    public void sendMail( string to_mailaddress , string title , string body ){
      MmCrypt   mmCrypt       =   new MmCrypt()    ;
      MmDef     mmDef         =   new MmDef()      ;
      DbSettings dbSettings   =   new DbSettings() ;
     
      string  smtpUser        =   mmCrypt.decrypt( mmDef.MM_SKEY_LOCAL_PASSWD , dbSettings.loadSettings("smtpUserid")    )   ;
      string  smtpPasswd      =   mmCrypt.decrypt( mmDef.MM_SKEY_LOCAL_PASSWD , dbSettings.loadSettings("smtpPasswd" )   )   ;
      string  smtpServer      =   mmCrypt.decrypt( mmDef.MM_SKEY_LOCAL_PASSWD , dbSettings.loadSettings("smtpServer" )   )   ;
      string  popServer       =   mmCrypt.decrypt( mmDef.MM_SKEY_LOCAL_PASSWD , dbSettings.loadSettings("popServer" )    )   ;
      string  smtpPort        =   dbSettings.loadSettings("smtpPort");
      string  popPort         =   dbSettings.loadSettings("popPort");

      string  needPopAuth     =   dbSettings.loadSettings("needPopAuth");    // POP before SMTPオプション
      string  needSSL         =   dbSettings.loadSettings("needSSL");    //SMTPTLS オプション

      string  mailAddress     =   mmCrypt.decrypt( mmDef.MM_SKEY_LOCAL_PASSWD , dbSettings.loadSettings("mailAddress" ) )   ;

      // メール送信
      MmMail    mail          =   new MmMail() ;
      // An empty destination sends nothing. No notify flag or placeholder substitution applies
      // here, so the body goes out exactly as given.
      if( to_mailaddress != "" ){
        mail.setSmtpServerInfo( smtpServer , smtpUser , smtpPasswd ) ;
        mail.setPopServerInfo( popServer , smtpUser , smtpPasswd ) ;
        if( needPopAuth.Equals("1") ){
          mail.setPopFlg( true ) ;
        }
        if( needSSL.Equals("1") ){
          mail.setNeedSSL( true );
        }
        if( smtpPort != "" ){
          mail.setSmtpPort( int.Parse( smtpPort ) ) ;
        }
        if( popPort != "" ){
          mail.setPopPort( int.Parse( popPort ) ) ;
        }
        mail.send( mailAddress , to_mailaddress , title , body )  ;
      }
    }


    //
    // おまじないを置き換える
    public string replaceSystemVal( TblCustomer tbl , string body ){
      MmDef           mmDef       =   new MmDef()      ;
	  
      // String.Replace fills every @CUST_NAME@, using the mail address as a fallback when the name
      // is empty.
      if( !tbl.name.Equals("") ){
        body    =  body.Replace( "@CUST_NAME@" , tbl.name ) ;
      }else{
        body    =  body.Replace( "@CUST_NAME@" , tbl.mail_address ) ;
      }

      // 商店ID
      DbSettings   dbSettings    =   new DbSettings() ;
      // The store id setting, together with the customer's id and address, goes to
      // MmDef.getMyPageUrl. The result replaces every @MY_PAGE_URL@, and a body without that
      // marker only gets the name substitution.
      string storeId  =   dbSettings.loadSettings( "storeid" ) ;

      // マイページURL
      string email    =   tbl.mail_address ;
      string url      =   mmDef.getMyPageUrl( storeId , tbl.id , email ) ;
      body            =   body.Replace( "@MY_PAGE_URL@" , url ) ;


      return( body ) ;
    }
  }
}
