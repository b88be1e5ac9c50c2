/*
 * Listens on a serial port for caller-number lines and passes each new number to a callback. The
 * constructor opens the port at 9600 baud, even parity, 7 data bits and one stop bit, and marks
 * the receiver active only if Open succeeds. Each receive event waits a second, reads up to 1024
 * bytes as Shift_JIS, and cuts out the number. It then suppresses one immediate repeat of the same
 * number.
 */
using System;
using System.Text;

using System.IO.Ports;

namespace valtavex {
  class AlohaUSB {

    private AlohaEventHandler onPhoneCall;
    private string telNumber;
    private DateTime lastUpdateTime;
    private string lastTelNumber;
    private bool updateFlg;
    private SerialPort port;
    private bool ActiveFlg;
    
    private string comPort  =   "COM8";

    // コンストラクタ
    public AlohaUSB( AlohaEventHandler onPhoneCall , string comPort ){
      // COMポートの指定がない場合は受信しない
      if( comPort == null || comPort == "" ){
        // With no port name, port stays null and the object stays inactive. portDispose checks for
        // that null.
        return;
      }
      this.comPort   =   comPort ;
      port = new SerialPort( this.comPort , 9600, Parity.Even, 7, StopBits.One );
      port.DataReceived += new SerialDataReceivedEventHandler(SerialPort_DataReceived);
      try {
        port.Open();
      } catch ( Exception e ) {
        string ee  =   e.Message ;
        // 開けないポートでは受信しない（isActiveはfalseのまま）
        return ;
      }
      ActiveFlg = true;
      port.DtrEnable = true;
      port.RtsEnable = true;
      this.onPhoneCall = onPhoneCall;
      clearUpdateFlg();
      lastUpdateTime = DateTime.Now;
    }
    // データの受信
    private void SerialPort_DataReceived(Object sender , SerialDataReceivedEventArgs e){
      // 受信データが揃うまで待つ
      System.Threading.Thread.Sleep( 1000 );
      SerialPort p = (SerialPort)sender;
      byte[] buf = new byte[1024];
      // Read returns only what has arrived so far, at most 1024 bytes. The one-second sleep above
      // gives the rest of the line time to arrive.
      int size = p.Read( buf , 0 , 1024 );
      telNumber    =    System.Text.Encoding.GetEncoding("Shift_JIS").GetString(buf, 0, size);
      // Takes 20 characters from index 10; a read shorter than 30 characters is not a whole
      // caller line and is dropped.
      if( telNumber.Length < 30 ){
        return;
      }
      telNumber  =  telNumber.Substring( 10 , 20 );
      telNumber  =  telNumber.Trim()  ;
      // 前回処理した同じ番号での更新情報であれば、電話番号の処理をしない
      if( telNumber.Equals( lastTelNumber ) && updateFlg ){
        clearUpdateFlg();
        return;
      }
      lastTelNumber    =    telNumber;
      updateFlg = true;
      // SerialPort raises DataReceived on a secondary thread, so the callback runs there rather
      // than on the UI thread.
      onPhoneCall.Invoke( telNumber );
    }
    //
    // 更新フラグをリセットする
    public void clearUpdateFlg(){
      updateFlg = false;
    }
    public void setComPort( string comPort ){
      this.comPort    =   comPort ;
    }
    // ポートのクローズ
    public void portClose(){
     port.Close();
    }
    // ポートの開放
    public void portDispose(){
      if( port != null ){
       port.Dispose();  
      }
    }
    // USBレシーバーが受信する状態であるかどうか
    public Boolean isActive(){
      return ActiveFlg;
    }

  }


}
