/*
 * Holds one record of a promotion mail sent from the apps. target lists member ids separated by
 * semicolons.
 */
namespace valtavex
{
    /// <summary>
    /// プロモーション（アプリで送ったメール）の記録
    /// </summary>
    class TblPromotion
    {
        public string id;
        public string create_datetime;
        public string title;
        public string body;
        public string target;       // 送信先の会員ID（;区切り）
        public string condition;
        public string limit_date;

        public TblPromotion()
        {
        }
    }
}
