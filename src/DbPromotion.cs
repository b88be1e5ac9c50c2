/*
 * Keeps promotion records in a Shift_JIS CSV file, one comma-separated line each, with the title,
 * body and condition columns encrypted and the id, creation time and target left as plain text.
 * saveData appends an encrypted line; loadData finds one by its first column and loadDataByIds
 * collects every line whose target list names an id, decrypting them. convertCrypt and replaceId
 * read the whole file into memory, change each record, and then overwrite the file, so a failure
 * during reading leaves the file untouched. Encryption and decryption use one key source for
 * normal use and take an explicit key for re-keying.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Text;
using System.Collections.Generic;

namespace valtavex
{
    class DbPromotion
    {
        public DbPromotion()
        {
        }

        //
        //  登録と更新全て
        //
        public void saveData(TblPromotion tbl)
        {
            MmDef def = new MmDef();
            Encoding enc = Encoding.GetEncoding("Shift_JIS");
            // Opened in append mode, so each call adds a new line with a fresh timestamp rather
            // than changing an existing one; encrypt also changes the fields of the caller's tbl
            // object in place.
            StreamWriter sw = new System.IO.StreamWriter(def.MM_PATH_PROMOTION_CSV, true, enc);
            tbl = encrypt(tbl);
            sw.WriteLine(writeTable(tbl));
            sw.Close();
        }

        //
        // ID で絞り込む
        //
        public TblPromotion loadData(String id)
        {
            MmDef def = new MmDef();
            string[] tmpbuf;
            TblPromotion tbl = new TblPromotion();

            StreamReader sr = null;
            try
            {
                Encoding enc = Encoding.GetEncoding("Shift_JIS");
                sr = new System.IO.StreamReader(def.MM_PATH_PROMOTION_CSV, enc);

                while (sr.Peek() != -1)
                {
                    tmpbuf = sr.ReadLine().Split(',');
                    // Matches the first column exactly; the returned record keeps its fields as
                    // stored, without decryption, and stays an empty TblPromotion when no line
                    // matches or the file cannot be read.
                    if (tmpbuf[0].Equals(id))
                    {
                        tbl = readTable(tmpbuf);
                        sr.Close();
                        break;
                    }
                }
                sr.Close();
            }
            catch (Exception ex)
            {
                string err = ex.Message;
            }
            finally
            {
                if (sr != null)
                {
                    sr.Close();
                }
            }
            return tbl;
        }

        public List<TblPromotion> loadDataByIds(String id)
        {
            string[] tmpbuf;
            List<TblPromotion> list = new List<TblPromotion>();
            TblPromotion tbl = null;
            MmDef def = new MmDef();

            // An empty or null id gives null, whereas no match or a read failure gives an empty
            // list, so callers must handle both.
            if(id == "" || id == null)
            {
                return null;
            }
            
            StreamReader sr = null;
            try
            {
                Encoding enc = Encoding.GetEncoding("Shift_JIS");
                sr = new System.IO.StreamReader(def.MM_PATH_PROMOTION_CSV, enc);

                while (sr.Peek() != -1)
                {
                    tmpbuf = sr.ReadLine().Split(',');
                    // The target holds ids separated by ";", and only a whole id matches.
                    if (System.Array.IndexOf(tmpbuf[4].Split(';'), id) >= 0)
                    {
                        tbl = readTable(tmpbuf);
                        tbl = decrypt(tbl);
                        list.Add(tbl);
                    }
                }
                sr.Close();
            }
            catch (Exception ex)
            {
                string err = ex.Message;
            }
            finally
            {
                if (sr != null)
                {
                    sr.Close();
                }
            }
            return list;
        }
        
        //
        //  入出力
        //
        public string writeTable(TblPromotion tbl)
        {
            System.DateTime currentTime = System.DateTime.Now;
            String strnow = currentTime.ToString("yyyy.MM.dd HH:mm:ss");

            // Thirteen columns result: the six fields, then seven empty ones from the trailing
            // commas, and the second column is always the current time, so writing a record
            // through this method renews its date.
            string tmp = tbl.id + "," +
                        strnow + "," +
                        tbl.title + "," +
                        tbl.body + "," +
                        tbl.target + "," +
                        tbl.condition + "," +
                        "," + "," + "," + "," + "," + "," +
                        "";
            return tmp;
        }
        /// <summary>
        /// Same layout as writeTable but keeps the stored create_datetime, for the methods that
        /// rewrite existing lines.
        /// </summary>
        public string writeTableSaveDate(TblPromotion tbl)
        {
            string tmp = tbl.id + "," +
                        tbl.create_datetime + "," +
                        tbl.title + "," +
                        tbl.body + "," +
                        tbl.target + "," +
                        tbl.condition + "," +
                        "," + "," + "," + "," + "," + "," +
                        "";
            return tmp;
        }
        /// <summary>
        /// Reads the first six columns by position; a line with fewer columns throws
        /// IndexOutOfRangeException.
        /// </summary>
        public TblPromotion readTable(String[] tmpbuf)
        {
            TblPromotion tmptbl = new TblPromotion();

            tmptbl.id = tmpbuf[0];
            tmptbl.create_datetime = tmpbuf[1];
            tmptbl.title = tmpbuf[2];
            tmptbl.body = tmpbuf[3];
            tmptbl.target = tmpbuf[4];
            tmptbl.condition = tmpbuf[5];

            return tmptbl;
        }
        public string convertCrypt(String sKeyOld, String sKeyNew)
        {
            MmDef def = new MmDef();

            string[] buffer = new string[100000];
            TblPromotion tbl;
            int count = 0;
            string errmsg = null;
            StreamReader sr = null;
            try
            {
                Encoding enc = Encoding.GetEncoding("Shift_JIS");
                sr = new System.IO.StreamReader(def.MM_PATH_PROMOTION_CSV, enc);

                string[] tmpbuf;
                while (sr.Peek() != -1)
                {
                    tmpbuf = sr.ReadLine().Split(',');
                    // Lines with an empty first column, such as blank lines, are dropped from the
                    // rewritten file.
                    if (!tmpbuf[0].Equals(""))
                    {
                        tbl = readTable(tmpbuf);

                        // An empty old key skips decryption and an empty new key skips encryption,
                        // so the same method turns plain records encrypted, encrypted ones plain,
                        // or moves them from one key to another.
                        if (!sKeyOld.Equals(""))
                        {
                            //複合化
                            decrypt(tbl, sKeyOld);
                        }
                        if (!sKeyNew.Equals(""))
                        {
                            //暗号化
                            encrypt(tbl, sKeyNew);
                        }

                        // writeTableSaveDate keeps each record's original creation time while the
                        // file is rewritten.
                        buffer[count] = writeTableSaveDate(tbl);
                        count++;
                    }
                }
                sr.Close();

                int max_count = count;

                //上書き
                StreamWriter sw = new System.IO.StreamWriter(def.MM_PATH_PROMOTION_CSV, false, enc);
                count = 0;
                for (; count < max_count; count++)
                {
                    sw.WriteLine(buffer[count]);
                }
                sw.Close();
            }
            catch (Exception ex)
            {
                errmsg = "E:M0007-1:" + ex.Message;
            }
            finally
            {
                if (sr != null)
                {
                    sr.Close();
                }
            }

            // Gives null on success, or the exception message prefixed with E:M0007-1 when reading
            // or writing throws.
            return errmsg;
        }
        public String replaceId(String old_id, String new_id)
        {
            MmDef def = new MmDef();

            // With no promotion file there is nothing to update and null is returned, the same
            // value as success.
            if(!System.IO.File.Exists(def.MM_PATH_PROMOTION_CSV))
            {
                return null;
            }

            string[] buffer = new string[100000];
            TblPromotion tbl = new TblPromotion();
            int count = 0;
            int count2 = 0;
            int count3 = 0;
            String errmsg = null;
            StreamReader sr = null;
            try
            {
                Encoding enc = Encoding.GetEncoding("Shift_JIS");
                sr = new StreamReader(def.MM_PATH_PROMOTION_CSV, enc);

                string[] tmpbuf = new string[13];
                string[] targetbuf;
                while (sr.Peek() != -1)
                {
                    tmpbuf = sr.ReadLine().Split(',');
                    tbl = readTable(tmpbuf);

                    // Rebuilds the ";"-separated target list with each entry equal to old_id
                    // replaced; for "A;B;C" with old_id B and new_id X the target becomes "A;X;C".
                    // Other columns stay unchanged, and since target is stored unencrypted no key
                    // is needed.
                    targetbuf = tbl.target.Split(';');
                    tbl.target = "";
                    for (count3 = 0; count3 < targetbuf.Length; count3++)
                    {
                        if (targetbuf[count3].Equals(old_id))
                        {
                            if(count3 == 0)
                            {
                                tbl.target = new_id;
                            } 
                            else
                            {
                                tbl.target = tbl.target + ";" + new_id;
                            }
                        }
                        else
                        {
                            if (count3 == 0)
                            {
                                tbl.target = targetbuf[count3];
                            } 
                            else
                            {
                                tbl.target = tbl.target + ";" + targetbuf[count3];
                            }
                        }
                    }

                    buffer[count2] = writeTableSaveDate(tbl);
                    count++;
                    count2++;

                }
                sr.Close();

                int max_count = count2;

                //上書き
                StreamWriter sw = new System.IO.StreamWriter(def.MM_PATH_PROMOTION_CSV, false, enc);
                count = 0;
                for (; count < max_count; count++)
                {
                    sw.WriteLine(buffer[count]);
                }
                sw.Close();
            }
            catch (Exception ex)
            {
                // Errors are returned with the E:PROMOTION_REPLACE_ID_ERROR prefix; null means
                // every line was rewritten.
                errmsg = "E:PROMOTION_REPLACE_ID_ERROR:" + ex.Message;
            }
            finally
            {
                if (sr != null)
                {
                    sr.Close();
                }
            }

            return errmsg;
        }


        //
        //  暗復号化
        //
        public TblPromotion encrypt(TblPromotion tbl)
        {
            MmDef def = new MmDef();
            String sKey = def.getSkey();
            // Uses the default key from MmDef; the two-argument overload replaces title, body and
            // condition in the same object it returns.
            return encrypt(tbl, sKey);
        }
        public TblPromotion encrypt(TblPromotion tbl, String skey)
        {
            MmCrypt crypt = new MmCrypt();

            tbl.title = crypt.crypt(skey, tbl.title);
            tbl.body = crypt.crypt(skey, tbl.body);
            tbl.condition = crypt.crypt(skey, tbl.condition);

            return tbl;
        }

        public TblPromotion decrypt(TblPromotion tbl)
        {
            MmDef def = new MmDef();
            String sKey = def.getSkey();
            return decrypt(tbl, sKey);
        }
        /// <summary>
        /// Reverses encrypt for the same three fields with the given key; callers must pass the key
        /// the record was encrypted with.
        /// </summary>
        public TblPromotion decrypt(TblPromotion tbl, String sKey)
        {
            MmCrypt crypt = new MmCrypt();

            tbl.title = crypt.decrypt(sKey, tbl.title);
            tbl.body = crypt.decrypt(sKey, tbl.body);
            tbl.condition = crypt.decrypt(sKey, tbl.condition);

            return tbl;
        }

    }
}
