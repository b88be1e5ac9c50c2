/*
 * Holds one phone call history record as string fields.
 */
using System.Data.Odbc;



namespace valtavex
{
    class TblTelHistory
    {
        public string call_datetime;    //年月日
        public string tel;              //TEL
        public string create_datetime;  //作成年月日
    }
}
