/*
 * Loads member point records from the Shift_JIS point file, one record per line with at least two
 * comma-separated fields. loadData rereads the whole file on every call. loadPoint walks that
 * fresh list, so each lookup by id reads the file again. readTable maps columns to TblPoint by
 * position, and toInt turns blank numeric cells into 0.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace valtavex
{
    /// <summary>
    /// ポイントファイル（point.csv）の読み込み。列はTblPointの項目順。
    /// </summary>
    class DbPoint
    {
        public DbPoint()
        {
        }

        //**
        //* 全会員のポイント情報を取得する
        //**
        public List<TblPoint> loadData()
        {
            MmDef mmdef = new MmDef();
            List<TblPoint> list = new List<TblPoint>();
            try
            {
                Encoding enc = Encoding.GetEncoding("Shift_JIS");
                StreamReader sr = new StreamReader(mmdef.MM_PATH_POINT_CSV, enc);
                // Peek returns -1 at end of stream, so the loop runs once for each remaining line,
                // including a final line with no newline.
                while (sr.Peek() != -1)
                {
                    string[] tmpbuf = sr.ReadLine().Split(',');
                    // Lines with fewer than two fields, such as blank lines, are skipped because
                    // readTable always reads columns 0 and 1.
                    if (tmpbuf.Length >= 2)
                    {
                        list.Add(readTable(tmpbuf));
                    }
                }
                sr.Close();
            }
            catch (Exception e)
            {
                // Any exception ends the read, such as a missing file or a non-numeric cell thrown
                // from toInt. The rows parsed before it are still returned, and a missing file
                // gives an empty list.
                string s = e.Message;
            }
            return list;
        }

        //**
        //* 会員IDでポイント情報を取得する（ない場合はnull）
        //**
        public TblPoint loadPoint(string id)
        {
            foreach (TblPoint tbl in loadData())
            {
                // The first match in file order wins, so a later duplicate id is never returned.
                if (tbl.id.Equals(id))
                {
                    return tbl;
                }
            }
            return null;
        }

        //CSVの1行を読み取ってcolumnごとに格納
        public TblPoint readTable(string[] tmpbuf)
        {
            TblPoint tbl = new TblPoint(tmpbuf[0], toInt(tmpbuf[1]));
            // A row with 2 to 9 fields sets only id and the column-1 value. For example, "A01,120"
            // leaves name, mail and the other fields at their defaults.
            if (tmpbuf.Length >= 10)
            {
                tbl.create_datetime = tmpbuf[2];
                tbl.name = tmpbuf[3];
                tbl.mail_address = tmpbuf[4];
                tbl.stapoid = tmpbuf[5];
                tbl.kaisuken = toInt(tmpbuf[6]);
                tbl.initial_date = tmpbuf[7];
                tbl.order_amount = toInt(tmpbuf[8]);
                tbl.kcode = tmpbuf[9];
            }
            return tbl;
        }

        // 空欄は0
        private int toInt(string str)
        {
            // Only an exact empty string becomes 0. A cell such as " " or "abc" reaches int.Parse
            // and throws FormatException.
            if (str == "")
            {
                return 0;
            }
            return int.Parse(str);
        }
    }
}
