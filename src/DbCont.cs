/*
 * Appends contract records as Shift_JIS CSV lines to the file at MmDef.MM_PATH_CONT_CSV, and
 * rebuilds a TblCont from an already split CSV line; save delegates row formatting to writeTable.
 */
using System;
using System.Windows.Forms;
using System.Text;
using System.IO;

namespace valtavex
{
    class DbCont
    {
        public DbCont() { }

        public void save(TblCont tbl)
        {
            MmDef cMMDef = new MmDef();

            Encoding encoding = Encoding.GetEncoding("Shift_JIS");
            // The true argument opens the file in append mode, so each save adds one line instead
            // of overwriting.
            StreamWriter writer = new StreamWriter(cMMDef.MM_PATH_CONT_CSV, true, encoding);
            writer.WriteLine(writeTable(tbl));
            writer.Close();
        }

        public string writeTable(TblCont tbl)
        {
            DateTime now = DateTime.Now;
            String str = now.ToString("yyyy.MM.dd HH:mm:ss");
            // For id A1 and category B this gives the timestamp, then A1, B and seven empty
            // columns.
            String tmpbuf = str + "," + tbl.id+ "," + tbl.category + ",,,,,,,";
            return tmpbuf;
        }

        public TblCont readTable(String[] tmpbuf)
        {
            TblCont tbl = new TblCont();
            // The input needs at least three fields; any further fields are ignored.
            tbl.create_datetime = tmpbuf[0];
            tbl.id = tmpbuf[1];
            tbl.category = tmpbuf[2];

            return tbl;
        }
    }
    public class TblCont
    {
        public string create_datetime;    //年月日
        public string id;           // 契約No        
        public string category;    //契約種別    
    }
}
