/*
 * Appends incoming-call records to the Shift_JIS call history file and reads them back as
 * TblTelHistory objects. save writes three comma-separated columns: call time, number, and the
 * moment of writing. loadData maps columns 0 to 2 back to those same properties, so the column
 * order in both methods must stay in step.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace valtavex
{
    /// <summary>
    /// 着信履歴ファイル（tel.csv）。列はTblTelHistoryの項目順。
    /// </summary>
    class DbTelHistory
    {
        public DbTelHistory()
        {
        }

        //**
        //* 着信を1件追加する
        //**
        public void save(TblTelHistory tbl)
        {
            MmDef mmdef = new MmDef();
            Encoding enc = Encoding.GetEncoding("Shift_JIS");
            // The second argument true opens the file in append mode, which creates it if it does
            // not exist.
            StreamWriter sw = new StreamWriter(mmdef.MM_PATH_TELHISTORY_CSV, true, enc);
            // The third column is stamped with the current time in the call-time format, not taken
            // from tbl.create_datetime. A comma inside tel would shift the columns when the file
            // is read back.
            sw.WriteLine(tbl.call_datetime + "," + tbl.tel + "," + DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss"));
            sw.Close();
        }

        //**
        //* 着信履歴を全件取得する
        //**
        public List<TblTelHistory> loadData()
        {
            MmDef mmdef = new MmDef();
            List<TblTelHistory> list = new List<TblTelHistory>();
            try
            {
                Encoding enc = Encoding.GetEncoding("Shift_JIS");
                StreamReader sr = new StreamReader(mmdef.MM_PATH_TELHISTORY_CSV, enc);
                while (sr.Peek() != -1)
                {
                    string[] tmpbuf = sr.ReadLine().Split(',');
                    // Lines with fewer than three fields are skipped. Any extra fields beyond the
                    // third are ignored.
                    if (tmpbuf.Length >= 3)
                    {
                        TblTelHistory tbl = new TblTelHistory();
                        tbl.call_datetime = tmpbuf[0];
                        tbl.tel = tmpbuf[1];
                        tbl.create_datetime = tmpbuf[2];
                        list.Add(tbl);
                    }
                }
                sr.Close();
            }
            catch (Exception e)
            {
                // On any read failure, the records loaded so far are returned instead of an
                // exception.
                string s = e.Message;
            }
            return list;
        }
    }
}
