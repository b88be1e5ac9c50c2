namespace valtavex {
  //
  // POSテーブル
  public class TblPos {

    public string row_id          ;   // 行識別子
    public string id              ;   // 会員Noでもある
    public string unit_price      ;   // 単価
    public string siire_price     ;   // 仕入値段
    public string num             ;   // 数量していないの場合は1
    /// <summary>
    /// For example 120 × 3 = 360. With num unset, price equals unit_price.
    /// </summary>
    public string price           ;   // 単価×数量　もしくは、数量を指定していない場合は単価と同額とする
    public string sales_datetime  ;   // 販売日時
    public string create_datetime ;   // データ入力日時
    public string idm             ;   // 自動取引の場合は、カードのIDがバイトストリーム形式で入力される

    // コンストラクタ
    public TblPos(){
    }
  }

}
