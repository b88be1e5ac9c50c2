/*
 * Keeps customer records as comma-separated lines in one Shift_JIS master file at
 * MmDef.MM_PATH_CUSTOMER_CSV, keyed by the id in column 0, with personal fields stored encrypted.
 * The write paths follow one order: read a whole file into a string array, change or convert each
 * row, then open the target path for overwrite and write the array back. Because of that order, a
 * failure during reading ends the method before the target is touched. readTable turns a split
 * line into a TblCustomer, and the writeTable variants turn it back into a 27-column line. encrypt
 * and decrypt change 14 fields of that object in place, using MmCrypt and the key from
 * MmDef.getSkey. Lookups and searches scan the file top to bottom, decrypting only what they need,
 * and catch read errors to return whatever they have.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Text.RegularExpressions;

namespace valtavex
{
    /// <summary>
    /// The class has no fields. Every method builds its own MmDef, MmCrypt, reader and writer, so
    /// an instance carries no state between calls.
    /// </summary>
    class DbCustomer
    {
        /***************
         * マスタデータCSVファイル
         * デリミタ文字：,(commma)
         * 改行コード：CRLF
         */
        public DbCustomer() { }

        /// <summary>
        /// 顧客データを保存する（暗号化されてないデータ限定）
        /// </summary>
        /// <param name="tbl">保存対象顧客データ</param>
        public void save(TblCustomer tbl)
        {
            // 顧客データベースを更新します
            
            String[] tmpbuf;

            // allrows holds the kept lines in file order. j is the next free slot, and after the
            // loop it is the number of kept lines.
            String[] allrows = new String[100000];

            int j = 0;
            // Flag turns true once any row with tbl.id has been replaced. If it stays false, the
            // record is appended as a new customer.
            bool Flag = false;

            MmDef mm_def = new MmDef();
            DateTime dt_now = DateTime.Now;
            // This day-only stamp is used only as initial_date for a new customer. The update-time
            // column is filled separately by writeTable, with seconds.
            String now_date = dt_now.ToString("yyyy.MM.dd");

            // Every method here reads and writes the master as Shift_JIS. Changing the encoding in
            // one place only would make the others misread the rows it writes.
            System.Text.Encoding enc = System.Text.Encoding.GetEncoding("Shift_JIS");


            StreamReader sr = null;
            try
            {
                 sr = new StreamReader(mm_def.MM_PATH_CUSTOMER_CSV, enc);
                 while (sr.Peek() != -1)
                 {
                     allrows[j] = sr.ReadLine();
                     // A blank line leaves j unchanged, so the next line overwrites its slot and
                     // blank lines vanish from the rewritten file.
                     if (allrows[j].Equals("")) { continue; }
                     tmpbuf = allrows[j].Split(',');
                     // Matching is exact on the unencrypted column 0. Every row with that id is
                     // replaced, not only the first, and each replacement gets a fresh update time
                     // from writeTable.
                     if (tmpbuf[0].Equals(tbl.id))
                     {
                         allrows[j] = writeTable(tbl);
                         Flag = true;
                     }
                     j++;
                     // allrows grows when full, so every row is read and written back.
                     if (j == allrows.Length) { Array.Resize(ref allrows, j * 2); }
                 } // while
                 sr.Close();
            }
            catch (FileNotFoundException e)
            {
                // マスタがまだないときだけ新しく作る。読めなかったときは書き戻さない（他の顧客を失わない）。
                String s = e.Message;
            }
            finally
            {
                if (sr != null) { sr.Close(); }
            }
            // linenum is the number of kept lines. It is 0 when the master did not exist yet.
            int linenum = j;

            // The record is appended at slot j when no row matched, which includes the case of a
            // missing file. The resize after each j++ guarantees that slot exists even when the
            // array was exactly full.
            if (!Flag)
            {
                // initial_date is set only for a new customer. A replaced row takes whatever
                // initial_date the caller put in tbl, not the value that was in the file.
                tbl.initial_date = now_date;
                allrows[j] = writeTable(tbl); 
                linenum++;
            }


            // 最後のバッファを書き込む
            StreamWriter sw = new StreamWriter(mm_def.MM_PATH_CUSTOMER_CSV, false, enc);
            // The master is overwritten only here, after the read finished. A read error other
            // than a missing file leaves the method before this point, so the old file stays as it
            // was.
            j = 0;
            for (; j < linenum; j++)
            {
                sw.WriteLine(allrows[j]);
            }
            sw.Close();
        }


        /// <summary>
        /// 顧客データをPlainデータとして、暗号化して保存する
        /// </summary>
        /// <param name="tbl"></param>
        public void saveWithEncrypt(TblCustomer tbl) { 

            // 暗号化する
            tbl = encrypt(tbl);

            // 保存する
            save(tbl);

            // 暗号化してあったデータは戻す
            tbl = decrypt(tbl); // 暗号化されたデータを戻す（インスタンスは参照で引き渡しているので、これ書かないと呼び出し元に反映されてしまう
        }

        /// <summary>
        /// 顧客データをPlainで保存する
        /// </summary>
        /// <param name="output_filename">ファイルネーム</param>
        /// <returns></returns>
        public String saveWithoutEncrypt(String output_filename)
        {

            // フォーマットは下記の通り
            //ICチップID, 会員ID, 氏名, 郵便番号, 住所, TEL, 性別, 生年月日, メールアドレス, 備考１, 備考２, 備考３, 年代, 顧客ランク, 未使用, ふりがな, メール送信許可, 更新日, 勤務先名, 所属, KCODE, 初回利用日, 予備１～予備５

            MmDef mmdef = new MmDef();

            // 顧客データベースを読み込んで、出力します

            String[] tmpbuf;
            // The capacity is fixed with no resize. More than 100000 non-blank rows throws
            // IndexOutOfRangeException, which the catch turns into an error string before the
            // export file is opened.
            String[] allrows = new String[100000];
            TblCustomer tbl = new TblCustomer();
            int j = 0;
            String error_text;

            StreamReader sr = null;
            try
            {
               System.Text.Encoding enc = System.Text.Encoding.GetEncoding("Shift_JIS");

                // A missing master is not an error here. The loop is skipped and the export holds
                // only the header line.
                if (System.IO.File.Exists(mmdef.MM_PATH_CUSTOMER_CSV))
                {
                    sr = new StreamReader(mmdef.MM_PATH_CUSTOMER_CSV, enc);
                    while (sr.Peek() != -1)
                    {
                        tmpbuf = sr.ReadLine().Split(',');
                        // Rows whose column 0 is empty are not exported.
                        if (tmpbuf[0].Equals("")) { continue; }
                        tbl = readTable(tmpbuf);
                        // decrypt changes tbl in place, so its return value is not needed.
                        decrypt(tbl);
                        // A bare 16-character id gets the IDM prefix, so a 16-char id becomes IDM
                        // followed by those same 16 chars. Ids starting with IDM, BAR or TEL, or
                        // of any other length, pass through unchanged. import strips the IDM
                        // prefix again, so this export can be re-imported to the stored form.
                        if (!Regex.IsMatch(tbl.id, "^IDM") && !Regex.IsMatch(tbl.id, "^BAR") && !Regex.IsMatch(tbl.id, "^TEL") &&  tbl.id != null && tbl.id.Length == 16) {
                            tbl.id = "IDM" + tbl.id;                        
                            }
                        // writeTable stamps the current time into the update column, so each
                        // exported row shows the export time rather than the stored update time.
                        allrows[j] = writeTable(tbl);
                        j++;
                    } // while

                    sr.Close();
                }
                int linenum = j;

                StreamWriter sw = new StreamWriter(output_filename, false, enc);

                //ヘッダを書き出す(2013/11/21)
                String writebuf2 = "ICチップID,会員ID,氏名,郵便番号(例：123-4567),住所,TEL(例：03-1234-5678),性別(男:M、女:W),生年月日(YYYY/MM/DD),メールアドレス,備考１,備考２,備考３,年代,顧客ランク,未使用,ふりがな,メール送信許可（1:許可）,更新日（YYYY.MM.DD HH:MM:SS）,勤務先名,所属,KCODE（システム利用）,初回利用日（YYYY.MM.DD）,予備１,予備２,予備３,予備４,予備５";

                // import discards exactly its first line. This single header line therefore keeps
                // the export importable.
                sw.WriteLine(writebuf2);

                j = 0;
                for (; j < linenum; j++)
                {
                    sw.WriteLine(allrows[j]);
                }
                sw.Close();

            }
            catch (Exception e)
            {
                // On any failure the message is returned with this prefix. The caller receives
                // null only on success.
                error_text = "E:M0007-C:" + e.Message;//データベースにアクセスできない
                return error_text;
            }
            finally
            {
                if (sr != null) { sr.Close(); }
            }
            return null;
        }

        /// <summary>
        /// 顧客CSVデータをインポートする。
        /// </summary>
        /// <param name="input_filename">ファイルネーム</param>
        /// <returns></returns>
        public String import(String input_filename)
        {

            MmDef mmdef = new MmDef();

            // 顧客CSVを読み込んで、顧客データベースに書き込みます

            String[] allrows = new String[100000];
            TblCustomer tbl = new TblCustomer();
            // line_num counts the header plus each non-blank data row already converted, and it is
            // used in the error message. j counts output rows.
            int j = 0; int line_num = 0; string err = null;

            StreamReader sr = null;
            try
            {
                    System.Text.Encoding enc = System.Text.Encoding.GetEncoding("Shift_JIS");
                    // The input must have the master's 27-column layout, as saveWithoutEncrypt
                    // writes it, with exactly one header line.
                    sr = new StreamReader(input_filename, enc);
                    String[] tmpbuf;

                    while (sr.Peek() != -1)
                    {
                        // 最初の行はヘッダー
                        if (line_num == 0)
                        {
                            // The first line is thrown away as a header without being checked,
                            // even if it holds data.
                            sr.ReadLine();
                            line_num++;
                            continue;
                        }

                        tmpbuf = sr.ReadLine().Split(',');
                        if (tmpbuf[0].Equals("")) { continue; }
                        // readTable needs at least 18 fields. For a shorter or bad row, line_num
                        // has not yet been incremented for that row, so it equals the row's
                        // position among data rows. For example, a failure on the third data row
                        // reports 3.
                        tbl = readTable(tmpbuf);

                        // A missing leading 0 is added to the phone number, so 312345678 becomes
                        // 0312345678. An empty value stays empty. readTable has already removed
                        // any leading apostrophe.
                        if (!Regex.IsMatch(tbl.tel, "^0") && tbl.tel!="") { tbl.tel = "0" + tbl.tel; }

                        // The IDM prefix is removed so the stored id is the bare card number, the
                        // reverse of saveWithoutEncrypt. BAR and TEL prefixes are kept.
                        if (Regex.IsMatch(tbl.id, "^IDM")) { tbl.id = tbl.id.Substring(3); }

                        // Encryption happens in place, so the input file must hold plain text. An
                        // already encrypted file would be encrypted a second time.
                        encrypt(tbl); // インポートは必ず暗号化
                        // writeTable sets each imported row's update time to the import time.
                        allrows[j] = writeTable(tbl);

                        line_num++;
                        j++;
                    } // while

                    sr.Close();

                int linenum = j;

                // The master is replaced wholesale by the imported rows, so customers absent from
                // the input file are dropped. The master is opened only after the whole input was
                // read and converted, so a bad row leaves the old master untouched.
                StreamWriter sw = new StreamWriter(mmdef.MM_PATH_CUSTOMER_CSV, false, enc);

                j = 0;
                for (; j < linenum; j++)
                {
                    sw.WriteLine(allrows[j]);
                }
                sw.Close();

            }
            catch (Exception e)
            {
                err = "E_CUST_IMPORT:" + line_num + "行目のデータが不正です。 " + e.Message;//データベースにアクセスできない
                return err;
            }
            finally
            {
                if (sr != null) { sr.Close(); }
            }
            // err is still null here, which signals success.
            return err;
        }

        /// <summary>
        /// 顧客番号id→newidに置き換える
        /// </summary>
        /// <param name="old_id">置き換え前の顧客番号</param>
        /// <param name="new_id">置き換え後の顧客番号</param>
        /// <returns></returns>
        public String replaceId(String old_id, String new_id)
        {
            // オートToIDM、IDMtoAUTO（減算、加算）の時に使われる

            MmDef mmdef = new MmDef();

            // A missing master returns null, the same value as success.
            if (!System.IO.File.Exists(mmdef.MM_PATH_CUSTOMER_CSV))
            {
                return null;
            }

            String[] tmpbuf;
            // The capacity is fixed at 100000 rows. Overflow throws, is reported as an error, and
            // leaves the master unchanged.
            String[] allrows = new String[100000];
            TblCustomer tbl = new TblCustomer();
            int j = 0, line_num = 0;
            string err = null;

            StreamReader sr = null;
            try
            {
                System.Text.Encoding enc = System.Text.Encoding.GetEncoding("Shift_JIS");

                sr = new StreamReader(mmdef.MM_PATH_CUSTOMER_CSV, enc);
                while (sr.Peek() != -1)
                {
                    tmpbuf = sr.ReadLine().Split(',');
                    // Rows with an empty column 0 are dropped from the rewritten file.
                    if (tmpbuf[0].Equals("")) { continue; }
                    tbl = readTable(tmpbuf);
                    // Every row whose id equals old_id exactly is renamed. If none match, the file
                    // is still rewritten with the same content.
                    if (tbl.id.Equals(old_id)) { tbl.id = new_id; }

                    // createdateはそのまま保存する
                    allrows[j] = writeTableSaveDate(tbl);
                    line_num++;
                    j++;
                } // while

                sr.Close();

                int linenum = j;
                // The master is overwritten only after all rows were read and rebuilt.
                StreamWriter sw = new StreamWriter(mmdef.MM_PATH_CUSTOMER_CSV, false, enc);

                j = 0;
                for (; j < linenum; j++)
                {
                    sw.WriteLine(allrows[j]);
                }
                sw.Close();

            }
            catch (Exception e)
            {
                // Any error returns this string, and the master is rewritten only if the error
                // came after the read.
                err = "E:CUST_REPLACE_ID_ERROR:" + e.Message + ":顧客データフォーマットエラー";
                return err;
            }
            finally
            {
                if (sr != null) { sr.Close(); }
            }


            return null;
        }

        /// <summary>
        /// 顧客データをPlainで出力する
        /// </summary>
        /// <param name="output_filename"></param>
        /// <returns></returns>
        public String _saveWithoutEncrypt(String output_filename)
        {
            // フォーマットは下記の通り
            //ICチップID, 会員ID, 氏名, ふりがな, 郵便番号, 住所, TEL, 性別, 生年月日, 年代, メールアドレス, 顧客ランク, 勤務先名, 所属, 備考１, 備考２, 備考３

            MmDef mmdef = new MmDef();

            // 顧客データベースを読み込んで、出力します

            String[] tmpbuf;
            String[] allrows = new String[100000];
            TblCustomer tbl = new TblCustomer();
            int j = 0;
            String error_text;

            StreamReader sr = null;
            try
            {
                System.Text.Encoding enc = System.Text.Encoding.GetEncoding("Shift_JIS");
                // Unlike saveWithoutEncrypt, a missing master throws here. The method returns the
                // error string and writes no file.
                sr = new StreamReader(mmdef.MM_PATH_CUSTOMER_CSV, enc);
                while (sr.Peek() != -1)
                {
                    tmpbuf = sr.ReadLine().Split(',');
                    if (tmpbuf[0].Equals("")) { continue; }
                    tbl = readTable(tmpbuf);
                    decrypt(tbl);
                    // Builds a 17-column line in the header's order, which differs from the master
                    // order (furigana moves to fourth place). Values are decrypted, and the id
                    // gets no IDM prefix. import reads the 27-column master layout, so this file
                    // does not round-trip through it.
                    allrows[j] = tbl.id + "," + tbl.stapoid + "," + tbl.name + "," + tbl.furigana + "," + tbl.zip + "," + tbl.address + "," + tbl.tel + "," + tbl.sex + "," + tbl.birth + "," + tbl.age + "," + tbl.mail_address + "," + tbl.rank + "," + tbl.company + "," + tbl.division + "," + tbl.memo1 + "," + tbl.memo2 + "," + tbl.memo3;
                    j++;
                } // while

                sr.Close();
                int linenum = j;

                // The output file is opened only after the master was fully read.
                StreamWriter sw = new StreamWriter(output_filename, false, enc);

                //ヘッダを書き出す
                String writebuf2 = "ICチップID,会員ID,氏名,ふりがな,郵便番号,住所,TEL,性別,生年月日,年代,メールアドレス,顧客ランク,勤務先名,所属,備考１,備考２,備考３";

                sw.WriteLine(writebuf2);

                j = 0;
                for (; j < linenum; j++)
                {
                    sw.WriteLine(allrows[j]);
                }
                sw.Close();

            }
            catch (Exception e)
            {
                error_text = "E:M0007-C:" + e.Message;//データベースにアクセスできない
                return error_text;
            }
            finally
            {
                if (sr != null) { sr.Close(); }
            }
            return null;
        }

        /// <summary>
        /// 顧客データをPlainで出力する
        /// </summary>
        /// <param name="output_filename">ファイルネーム</param>
        /// <returns></returns>
        public String saveForDebug(String output_filename)
        {
            // フォーマットは下記の通り
            //ICチップID, 会員ID, 氏名, ふりがな, 郵便番号, 住所, TEL, 性別, 生年月日, 年代, メールアドレス, 顧客ランク, 勤務先, 所属, 備考１, 備考２, 備考３

            MmDef mmdef = new MmDef();

            // 顧客データベースを読み込んで、出力します

            String[] tmpbuf;
            String[] allrows = new String[100000];
            TblCustomer tbl = new TblCustomer();
            int j = 0;
            String error_text;

            System.Text.Encoding enc = System.Text.Encoding.GetEncoding("Shift_JIS");

            StreamReader sr = null;
            try
            {
                // A missing master throws, and the method returns the E:M0007-1 error without
                // writing output.
                sr = new StreamReader(mmdef.MM_PATH_CUSTOMER_CSV, enc);
                while (sr.Peek() != -1)
                {
                    tmpbuf = sr.ReadLine().Split(',');
                    if (tmpbuf[0].Equals("")) { continue; }
                    tbl = readTable(tmpbuf);
                    decrypt(tbl);

                    // Each field becomes NG when its decrypted value starts with ErrorData:,
                    // otherwise OK. Because of this, the 17 written values are only OK or NG and
                    // show which fields failed to decode. Unencrypted fields such as id, stapoid
                    // and sex are tested the same way.
                    if (!Regex.IsMatch(tbl.id, "^ErrorData:")) { tbl.id = "OK"; } else { tbl.id = "NG"; }
                    if (!Regex.IsMatch(tbl.stapoid, "^ErrorData:")) { tbl.stapoid = "OK"; } else { tbl.stapoid = "NG"; }
                    if (!Regex.IsMatch(tbl.name, "^ErrorData:")) { tbl.name = "OK"; } else { tbl.name = "NG"; }
                    if (!Regex.IsMatch(tbl.furigana, "^ErrorData:")) { tbl.furigana = "OK"; } else { tbl.furigana = "NG"; }
                    if (!Regex.IsMatch(tbl.zip, "^ErrorData:")) { tbl.zip = "OK"; } else { tbl.zip = "NG"; }
                    if (!Regex.IsMatch(tbl.address, "^ErrorData:")) { tbl.address = "OK"; } else { tbl.address = "NG"; }
                    if (!Regex.IsMatch(tbl.tel, "^ErrorData:")) { tbl.tel = "OK"; } else { tbl.tel = "NG"; }
                    if (!Regex.IsMatch(tbl.sex, "^ErrorData:")) { tbl.sex = "OK"; } else { tbl.sex = "NG"; }
                    if (!Regex.IsMatch(tbl.birth, "^ErrorData:")) { tbl.birth = "OK"; } else { tbl.birth = "NG"; }
                    if (!Regex.IsMatch(tbl.mail_address, "^ErrorData:")) { tbl.mail_address = "OK"; } else { tbl.mail_address = "NG"; }
                    if (!Regex.IsMatch(tbl.memo1, "^ErrorData:")) { tbl.memo1 = "OK"; } else { tbl.memo1 = "NG"; }
                    if (!Regex.IsMatch(tbl.memo2, "^ErrorData:")) { tbl.memo2 = "OK"; } else { tbl.memo2 = "NG"; }
                    if (!Regex.IsMatch(tbl.memo3, "^ErrorData:")) { tbl.memo3 = "OK"; } else { tbl.memo3 = "NG"; }
                    if (!Regex.IsMatch(tbl.age, "^ErrorData:")) { tbl.age = "OK"; } else { tbl.age = "NG"; }
                    if (!Regex.IsMatch(tbl.rank, "^ErrorData:")) { tbl.rank = "OK"; } else { tbl.rank = "NG"; }
                    if (!Regex.IsMatch(tbl.company, "^ErrorData:")) { tbl.company = "OK"; } else { tbl.company = "NG"; }
                    if (!Regex.IsMatch(tbl.division, "^ErrorData:")) { tbl.division = "OK"; } else { tbl.division = "NG"; }
                    // Uses the same column order as _saveWithoutEncrypt, with OK/NG markers in
                    // place of values.
                    allrows[j] = tbl.id + "," + tbl.stapoid + "," + tbl.name + "," + tbl.furigana + "," + tbl.zip + "," + tbl.address + "," + tbl.tel + "," + tbl.sex + "," + tbl.birth + "," + tbl.age + "," + tbl.mail_address + "," + tbl.rank + "," + tbl.company + "," + tbl.division + "," + tbl.memo1 + "," + tbl.memo2 + "," + tbl.memo3;
                    j++;
                } // while

                sr.Close();
                int linenum = j;

                StreamWriter sw = new StreamWriter(output_filename, false, enc);

                //ヘッダを書き出す
                sw.WriteLine("[customer.csv]");
                String writebuf2 = "ICチップID,会員ID,氏名,ふりがな,郵便番号,住所,TEL,性別,生年月日,年代,メールアドレス,顧客ランク,勤務先,所属,備考１,備考２,備考３";
                // The output starts with the section tag line and then the header, so it has two
                // lines before the data rows.
                sw.WriteLine(writebuf2);

                j = 0;
                for (; j < linenum; j++)
                {
                    sw.WriteLine(allrows[j]);
                }
                sw.Close();

            }
            catch (Exception e)
            {
                error_text = "E:M0007-1:" + e.Message;//データベースにアクセスできない
                return error_text;
            }
            finally
            {
                if (sr != null) { sr.Close(); }
            }
            return null;
        }

        /// <summary>
        /// 暗号化
        /// </summary>
        /// <param name="tbl"></param>
        /// <returns></returns>
        public TblCustomer encrypt(TblCustomer tbl)
        {
            // The key is fetched from MmDef on every call. Bulk loops that call this per row
            // repeat that lookup each time.
            MmDef mmdef = new MmDef();
            string skey = mmdef.getSkey();
            return encrypt(tbl, skey);
        }

        /// <summary>
        /// 暗号化
        /// </summary>
        /// <param name="tbl"></param>
        /// <returns></returns>
        public TblCustomer encrypt(TblCustomer tbl, string skey)
        {
            // Encrypts 14 fields in place and returns the same object. id, stapoid, sex,
            // notifyMailFlg, create_datetime, kcode, initial_date and attr1 to attr5 stay plain,
            // which lets other methods compare columns 0, 1 and 16 without decrypting. Calling
            // this twice on one object encrypts twice.
            MmCrypt mmcrypt = new MmCrypt();

            // 暗号化する
            tbl.name = mmcrypt.crypt(skey, tbl.name);
            tbl.furigana = mmcrypt.crypt(skey, tbl.furigana);
            tbl.zip = mmcrypt.crypt(skey, tbl.zip);
            tbl.address = mmcrypt.crypt(skey, tbl.address);
            tbl.tel = mmcrypt.crypt(skey, tbl.tel);
            tbl.birth = mmcrypt.crypt(skey, tbl.birth);
            tbl.age = mmcrypt.crypt(skey, tbl.age);
            tbl.mail_address = mmcrypt.crypt(skey, tbl.mail_address);
            tbl.rank = mmcrypt.crypt(skey, tbl.rank);
            tbl.memo1 = mmcrypt.crypt(skey, tbl.memo1);
            tbl.memo2 = mmcrypt.crypt(skey, tbl.memo2);
            tbl.memo3 = mmcrypt.crypt(skey, tbl.memo3);
            tbl.company = mmcrypt.crypt(skey, tbl.company);
            tbl.division = mmcrypt.crypt(skey, tbl.division);

            return tbl;

        }
        /// <summary>
        /// 復号化
        /// </summary>
        /// <param name="tbl"></param>
        /// <returns></returns>
        public TblCustomer decrypt(TblCustomer tbl)
        {
            // The key comes from the same MmDef.getSkey as encrypt, so rows written with one key
            // can only be read back while that key is current.
            MmDef mmdef = new MmDef();
            string skey = mmdef.getSkey();
            return decrypt(tbl, skey);
        }

        /// <summary>
        /// 復号化
        /// </summary>
        /// <param name="tbl"></param>
        /// <returns></returns>
        public TblCustomer decrypt(TblCustomer tbl, String sKey)
        {
            // Reverses encrypt on the same 14 fields, in place. The searches decrypt single raw
            // columns 5, 7 and 15 (tel, birth, furigana) with the same key, so those columns must
            // stay in this set.
            MmCrypt mmcrypt = new MmCrypt();

            // 復号化する
            tbl.name = mmcrypt.decrypt(sKey, tbl.name);
            tbl.furigana = mmcrypt.decrypt(sKey, tbl.furigana);
            tbl.zip = mmcrypt.decrypt(sKey, tbl.zip);
            tbl.address = mmcrypt.decrypt(sKey, tbl.address);
            tbl.tel = mmcrypt.decrypt(sKey, tbl.tel);
            tbl.birth = mmcrypt.decrypt(sKey, tbl.birth);
            tbl.age = mmcrypt.decrypt(sKey, tbl.age);
            tbl.mail_address = mmcrypt.decrypt(sKey, tbl.mail_address);
            tbl.rank = mmcrypt.decrypt(sKey, tbl.rank);
            tbl.memo1 = mmcrypt.decrypt(sKey, tbl.memo1);
            tbl.memo2 = mmcrypt.decrypt(sKey, tbl.memo2);
            tbl.memo3 = mmcrypt.decrypt(sKey, tbl.memo3);
            tbl.company = mmcrypt.decrypt(sKey, tbl.company);
            tbl.division = mmcrypt.decrypt(sKey, tbl.division);
            return tbl;
        }

        /// <summary>
        /// DES復号
        /// </summary>
        /// <param name="tbl"></param>
        /// <returns></returns>
        public TblCustomer decryptDes(TblCustomer tbl, String sKey)
        {
            // Same field set as decrypt, but through MmCrypt.decryptDes. In this class only
            // convertV1toV2 calls it, to read rows in the older format.
            MmCrypt mmcrypt = new MmCrypt();

            // 復号化する
            tbl.name = mmcrypt.decryptDes(sKey, tbl.name);
            tbl.furigana = mmcrypt.decryptDes(sKey, tbl.furigana);
            tbl.zip = mmcrypt.decryptDes(sKey, tbl.zip);
            tbl.address = mmcrypt.decryptDes(sKey, tbl.address);
            tbl.tel = mmcrypt.decryptDes(sKey, tbl.tel);
            tbl.birth = mmcrypt.decryptDes(sKey, tbl.birth);
            tbl.age = mmcrypt.decryptDes(sKey, tbl.age);
            tbl.mail_address = mmcrypt.decryptDes(sKey, tbl.mail_address);
            tbl.rank = mmcrypt.decryptDes(sKey, tbl.rank);
            tbl.memo1 = mmcrypt.decryptDes(sKey, tbl.memo1);
            tbl.memo2 = mmcrypt.decryptDes(sKey, tbl.memo2);
            tbl.memo3 = mmcrypt.decryptDes(sKey, tbl.memo3);
            tbl.company = mmcrypt.decryptDes(sKey, tbl.company);
            tbl.division = mmcrypt.decryptDes(sKey, tbl.division);
            return tbl;
        }

        /// <summary>
        /// 顧客ID（idm）で1件読み込み
        /// </summary>
        /// <param name="id">idmカード番号</param>
        /// <returns></returns>
        public TblCustomer load(String id)
        {
            // 顧客データを1件読み込みます
            MmDef mmdef = new MmDef();

            // tbl starts as an empty TblCustomer, so an unknown id or an unreadable file returns
            // that empty object, never null.
            TblCustomer tbl = new TblCustomer();
            StreamReader sr = null;
            try
            {
                System.Text.Encoding enc = System.Text.Encoding.GetEncoding("Shift_JIS");
                sr = new StreamReader(mmdef.MM_PATH_CUSTOMER_CSV, enc);
                String[] tmpbuf;

                while (sr.Peek() != -1)
                {
                    tmpbuf = sr.ReadLine().Split(',');
                    // The match is exact on column 0 and the first match wins. Fields come back
                    // still encrypted. An empty id can match a blank line; readTable then throws
                    // on the one-element array, the catch swallows it, and the empty object is
                    // returned.
                    if (tmpbuf[0].Equals(id))
                    {
                        tbl = readTable(tmpbuf);
                        sr.Close(); // ユーザが探索に成功したら閉じる
                        break;
                    }
                } // while

                sr.Close(); // ユーザが探索に失敗したら閉じる
            }
            catch (Exception e)
            {
                // Errors are swallowed, and the caller sees them only as an empty record.
                String s = e.Message;
            }
            finally
            {
                if (sr != null) { sr.Close(); }
            }

            return tbl;
        }

        /// <summary>
        /// 顧客IDで1件読み込み（復号化あり）
        /// </summary>
        /// <param name="id">idmカード番号</param>
        /// <returns></returns>
        public TblCustomer loadWithDecrypt(String id)
        {
            // load never returns null, so decrypt also runs on the empty object when no row
            // matched.
            TblCustomer tbl = load(id);
            return decrypt(tbl);
        }

        /// <summary>
        /// 登録済のカード情報かどうかを判断する
        /// </summary>
        /// <param name="idm"></param>
        /// <returns></returns>
        public bool isExist(String idm)
        {
            
            MmDef mmdef = new MmDef();

            System.Text.Encoding enc = System.Text.Encoding.GetEncoding("Shift_JIS");

     
            try
            {
                StreamReader sr = new StreamReader(mmdef.MM_PATH_CUSTOMER_CSV, enc);
                String[] tmpbuf;

                while (sr.Peek() != -1)
                {
                    tmpbuf = sr.ReadLine().Split(',');
                    // The match is exact on the unencrypted column 0. The empty check stops an
                    // empty idm from matching blank lines.
                    if (!tmpbuf[0].Equals("") && tmpbuf[0].Equals(idm))
                    {
                        // ユーザが探索に成功したら閉じる
                        sr.Close(); 
                         return true;
                    }
                } // while

                sr.Close(); // ユーザが探索に失敗したら閉じる
            }
            catch (Exception e)
            {
                // Any read error, including a missing master, gives false, the same as not
                // registered.
                String s = e.Message;
            }
            finally
            {
            }

            return false;
       }


        /// <summary>
        /// Returns decrypted customers whose decrypted furigana contains name as a substring. An
        /// empty name matches every row with a non-empty id.
        /// </summary>
        public List<TblCustomer> loadDataByFurigana(String name)
        {
            MmDef mmdef = new MmDef();
            MmCrypt mmcrypt = new MmCrypt();

            List<TblCustomer> list = new List<TblCustomer>();
            String furigana_decrypt;

            StreamReader sr = null;
            try
            {
                System.Text.Encoding enc = System.Text.Encoding.GetEncoding("Shift_JIS");
                sr = new StreamReader(mmdef.MM_PATH_CUSTOMER_CSV, enc);

                while (sr.Peek() != -1)
                {
                    string[] tmpbuf = sr.ReadLine().Split(',');
                    // Rows under 16 fields are skipped because column 15 is needed. readTable
                    // needs 18, so a row with 16 or 17 fields throws, which ends the scan and
                    // returns the rows collected so far.
                    if (tmpbuf.Length >= 16)
                    {
                        // Only column 15 is decrypted first, so rows that don't match are never
                        // fully decoded.
                        furigana_decrypt = mmcrypt.decrypt(mmdef.getSkey(), tmpbuf[15]);
                        if (furigana_decrypt.Contains(name) && !tmpbuf[0].Equals(""))
                        {
                            TblCustomer tbl = readTable(tmpbuf);
                            tbl = decrypt(tbl); //復号化する
                            list.Add(tbl);
                        }
                    }
                } // while

                sr.Close();
            }
            catch (Exception e)
            {
                String s = e.Message;
            }
            finally
            {
                if (sr != null) { sr.Close(); }
            }

            return list;
        }

        /// <summary>
        /// 全顧客データを読み込み、Listで返す
        /// </summary>
        /// <returns></returns>
        public List<TblCustomer> loadAllData()
        {
            MmDef mmdef = new MmDef();

            List<TblCustomer> list = new List<TblCustomer>();

            StreamReader sr = null;
            try
            {
                System.Text.Encoding enc = System.Text.Encoding.GetEncoding("Shift_JIS");
                sr = new StreamReader(mmdef.MM_PATH_CUSTOMER_CSV, enc);

                while (sr.Peek() != -1)
                {
                    string[] tmpbuf = sr.ReadLine().Split(',');
                    if (tmpbuf.Length >= 16)
                    {
                        // There is no check on column 0 here, so rows with an empty id are
                        // returned too if they have at least 16 fields.
                        TblCustomer tbl = readTable(tmpbuf);
                        tbl = decrypt(tbl); //復号化する
                        list.Add(tbl);
                    }
                } // while

                sr.Close();
            }
            catch (Exception e)
            {
                // A failing row stops the scan, and the list holds the customers read before it.
                String s = e.Message;
            }
            finally
            {
                if (sr != null) { sr.Close(); }
            }

            return list;
        }


        /// <summary>
        /// メール送付可を判断し、Listで返す
        /// </summary>
        /// <returns></returns>
        public List<TblCustomer> loadAllDataMail()
        {
            MmDef mmdef = new MmDef();

            List<TblCustomer> list = new List<TblCustomer>();

            StreamReader sr = null;
            try
            {
                System.Text.Encoding enc = System.Text.Encoding.GetEncoding("Shift_JIS");
                sr = new StreamReader(mmdef.MM_PATH_CUSTOMER_CSV, enc);

                while (sr.Peek() != -1)
                {
                    string[] tmpbuf = sr.ReadLine().Split(',');
                    if (tmpbuf.Length >= 16)
                    {
                        TblCustomer tbl = readTable(tmpbuf);
                        tbl = decrypt(tbl); //復号化する
                        // notifyMailFlg is compared as stored plain text. The mail address is
                        // tested after decryption, so only rows with flag 1 and a non-empty
                        // address are kept.
                        if (tbl.notifyMailFlg.Equals("1") && !tbl.mail_address.Equals(""))
                        {
                            list.Add(tbl);
                        }
                    }
                } // while

                sr.Close();
            }
            catch (Exception e)
            {
                String s = e.Message;
            }
            finally
            {
                if (sr != null) { sr.Close(); }
            }

            return list;
        }


        /// <summary>
        /// キーワードで顧客情報を検索
        /// </summary>
        /// <param name="name"></param>
        /// <param name="stapo_id"></param>
        /// <param name="tel"></param>
        /// <returns></returns>
        public List<TblCustomer> loadDataByKeywords
            (String name, String stapo_id, String tel,
            String str_nouseday, String str_useday,
            String str_uppoint, String str_downpoint,
            String str_limitday,
            bool checkSendMail,
            String str_birth,
            String str_upamount, String str_downamount)
        {
            MmDef mmdef = new MmDef();
            MmCrypt mmcrypt = new MmCrypt();

            //条件と比較するキー
            String id;
            String birth;
            int birth_month;

            int month = 0;
            DbPoint dbPoint = new DbPoint();
            TblPoint tblPoint = new TblPoint();
            int nouseday;
            int useday;//ポイントデータベースから拡張ポイント情報を抜き出した値
            int point;
            int nouseday_val;
            int useday_val;
            int uppoint_val;
            int downpoint_val;
            int pointlimitday;
            int limit_day_val;
            int order_amount;
            int upamount_val;
            int downamount_val;

            DateTime now_date;
            TimeSpan span;
            DateTime tmpdate;

            MmUtil tmpmm = new MmUtil();

            now_date = DateTime.Now;
            // Time of day is cut off so that day spans below count whole calendar days.
            now_date = now_date.Date;

            //検索条件
            nouseday_val = 0;
            useday_val = 0;
            uppoint_val = 0;
            downpoint_val = 0;
            upamount_val = 0;
            downamount_val = 0;

            limit_day_val = 0;
            // An empty string turns a criterion off and leaves 0. Any other text must parse as an
            // int. These parses sit outside every try, so non-numeric text throws FormatException
            // to the caller.
            if (str_nouseday != "") { nouseday_val = int.Parse(str_nouseday); }
            if (str_useday != "") { useday_val = int.Parse(str_useday); }
            if (str_uppoint != "") { uppoint_val = int.Parse(str_uppoint); }
            if (str_downpoint != "") { downpoint_val = int.Parse(str_downpoint); }
            if (str_upamount != "") { upamount_val = int.Parse(str_upamount); }
            if (str_downamount != "") { downamount_val = int.Parse(str_downamount); }

            if (str_limitday != "") { limit_day_val = int.Parse(str_limitday); }
            try{
                // Unlike the other criteria, a non-numeric or out-of-range month (outside 1 to 12)
                // silently becomes 0, which disables the month filter.
                if (str_birth != "") { birth_month = int.Parse(str_birth); }
                else { birth_month = 0; }
                if (birth_month < 1 || birth_month > 12) { birth_month = 0; }
            }              
            catch (Exception e){
                String s = e.Message;
                birth_month = 0; //指定なし
            }

            List<TblCustomer> list = new List<TblCustomer>();
            

            StreamReader sr = null;
            try
            {
                System.Text.Encoding enc = System.Text.Encoding.GetEncoding("Shift_JIS");
                sr = new StreamReader(mmdef.MM_PATH_CUSTOMER_CSV, enc);

                while (sr.Peek() != -1)
                {
                    string[] tmpbuf = sr.ReadLine().Split(',');

                    if (tmpbuf.Length >= 16)
                    {
                        //キー照合部分
                        id = tmpbuf[0];
                        // The point record is looked up for every row with at least 16 fields,
                        // before any filter runs.
                        tblPoint = dbPoint.loadPoint(id);
                        if (tblPoint != null && tblPoint.create_datetime != null)
                        {
                            // If the point record's create_datetime is 7 days before today,
                            // nouseday is 7 and useday is 6. If DateTime.Parse fails, the outer
                            // catch ends the whole scan.
                            tmpdate = DateTime.Parse(tblPoint.create_datetime);
                            tmpdate = tmpdate.Date;
                            span = now_date - tmpdate;
                            nouseday = span.Days;
                            useday = nouseday - 1;
                            point = tblPoint.point;
                            pointlimitday = tmpmm.getPointLimitDay(tblPoint);
                            order_amount = tblPoint.order_amount;
                        }
                        else
                        {
                            // Without a point record, the day counts are 99999 and point and
                            // amount are 0. Such a customer passes any not-used-for-N-days filter
                            // and fails the used-within and limit filters, unless those filters
                            // are off.
                            nouseday = 99999;
                            useday = 99999;
                            point = 0;
                            order_amount = 0;
                            pointlimitday = 99999;
                        }

                        string furigana_decrypt = mmcrypt.decrypt(mmdef.getSkey(), tmpbuf[15]);
                        string stapo_id_key = tmpbuf[1];
                        // Dashes are stripped from both the stored and the searched number, so
                        // 03-1234 finds 0312345678. tel is reassigned on each row, which has no
                        // effect after the first.
                        string tel_num_key = mmcrypt.decrypt(mmdef.getSkey(), tmpbuf[5]).Replace("-", "");
                        tel = tel.Replace("-", "");

                        birth = mmcrypt.decrypt(mmdef.getSkey(),tmpbuf[7]);
                        // The month comes from the decrypted birth when the stored column is
                        // non-empty. A blank or unparsable birth gives -1, which equals no month
                        // from 1 to 12, so such customers drop out when a month is set.
                        if (tmpbuf[7] != "")
                        {
                            try { 
                                month = DateTime.Parse(birth).Month;
                            }
                            catch (Exception e) { 
                                String s = e.Message;
                                month = -1; 
                            }
                        }
                        else
                        {
                            month = -1;
                        }

                        //照合部分
                        if (furigana_decrypt.Contains(name) || name.Equals(""))
                        {
                            // Text criteria are substring matches, and an empty criterion accepts
                            // every row. The stapo id is compared raw because column 1 is not
                            // encrypted.
                            if (stapo_id_key.Contains(stapo_id) || stapo_id.Equals(""))
                            {
                                if (tel_num_key.Contains(tel) || tel.Equals(""))
                                {
                                    // Rows with an empty id are skipped only here, after their
                                    // point lookup and decrypting already ran.
                                    if (!tmpbuf[0].Equals(""))
                                    {
                                        // フラグが立っていたら、メール送付可のデータのみ取り出す
                                        if ((checkSendMail && tmpbuf[16] == "1") || !checkSendMail)
                                        {
                                            // The two day criteria are ORed. Not-used compares
                                            // useday, one less than the span, so with 30 a
                                            // customer needs 31 days. With not-used 30 and
                                            // used-within 7: 40 days passes (39 ≥ 30), 5 days
                                            // passes (5 ≤ 7), and 20 days fails both.
                                            if ((useday >= nouseday_val && str_nouseday != "") || (nouseday <= useday_val && str_useday != "") || (str_nouseday == "" && str_useday == ""))
                                            {
                                                // Points follow the same OR shape. With upper 100
                                                // and lower 10, a balance of 150 or 5 passes and 50
                                                // fails.
                                                if ((point >= uppoint_val && str_uppoint != "") || (point <= downpoint_val && str_downpoint != "") || (str_uppoint == "" && str_downpoint == ""))
                                                {
                                                    // order_amount is filtered the same way: at least
                                                    // the upper value or at most the lower value, either
                                                    // one enough.
                                                    if ((order_amount >= upamount_val && str_upamount != "") || (order_amount <= downamount_val && str_downamount != "") || (str_upamount == "" && str_downamount == ""))
                                                    {
                                                        // A positive limit N keeps customers whose
                                                        // pointlimitday is between 0 and N. A limit of -1
                                                        // keeps those at -1 or below, and other values at 0
                                                        // or below match nothing. && binds tighter than ||,
                                                        // so an empty str_limitday alone accepts the row.
                                                        if ((pointlimitday <= limit_day_val && limit_day_val != 0 && pointlimitday >= 0 && str_limitday != "") || (pointlimitday <= -1 && limit_day_val == -1 || str_limitday == ""))
                                                        {
                                                            // birth_month 0 means any month.
                                                            if (birth_month == month || birth_month == 0) 
                                                            {
                                                                // The full decrypt runs only for rows that passed
                                                                // every filter.
                                                                TblCustomer tbl = readTable(tmpbuf);
                                                                tbl = decrypt(tbl);
                                                                list.Add(tbl);
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                } // while

                sr.Close(); // ユーザが探索に失敗したら閉じる
            }
            catch (Exception e)
            {
                // An error on any row ends the scan, and the customers collected so far are
                // returned.
                String s = e.Message;
            }
            finally
            {
                if (sr != null) { sr.Close(); }
            }

            return list;
        }

        /// <summary>
        /// 電話番号から検索し、1件返す
        /// </summary>
        /// <param name="telNumber"></param>
        /// <returns></returns>
        public TblCustomer loadDataByTelNumber(String telNumber)
        {
            MmDef mmdef = new MmDef();
            MmCrypt mmcrypt = new MmCrypt();

            TblCustomer tbl = null;
            String tel_num_decrypt;

            // telNumberがブランクの場合はリターン
            if ((telNumber == "")||(telNumber==null))
            {
                // Null or empty input returns null. Unlike load, no match also returns null.
                return tbl;
            }

            StreamReader sr = null;
            try
            {
                System.Text.Encoding enc = System.Text.Encoding.GetEncoding("Shift_JIS");
                sr = new StreamReader(mmdef.MM_PATH_CUSTOMER_CSV, enc);

                while (sr.Peek() != -1)
                {
                    string[] tmpbuf = sr.ReadLine().Split(',');
                    if (tmpbuf.Length >= 16)
                    {
                        tel_num_decrypt = mmcrypt.decrypt(mmdef.getSkey(), tmpbuf[5]);
                        // Only the stored number has dashes removed and the argument is used as
                        // given, so a telNumber containing a dash never matches.
                        tel_num_decrypt = tel_num_decrypt.Replace("-", "");

                        // This is a substring match and the first row in file order wins. 1234
                        // matches 0312345678, and later numbers containing 1234 are not returned.
                        if (tel_num_decrypt.Contains(telNumber) && !tmpbuf[0].Equals("") && telNumber!="")
                        {
                            tbl = readTable(tmpbuf);
                            tbl = decrypt(tbl); //復号化する                            
                            break;
                        }
                    }
                } // while

                sr.Close();
            }
            catch (Exception e)
            {
                String s = e.Message;
            }
            finally
            {
                if (sr != null) { sr.Close(); }
            }

            return tbl;
        }

        /// <summary>
        /// 重複するstapoidと、指定したidmと同じidmが無いかチェックする
        /// </summary>
        /// <param name="idm"></param>
        /// <param name="stapoid"></param>
        /// <returns></returns>
         public int checkDupStapoId(String idm, String stapoid)
        {

            MmDef mmdef = new MmDef();

            System.Text.Encoding enc = System.Text.Encoding.GetEncoding("Shift_JIS");

            try
            {
                StreamReader sr = new StreamReader(mmdef.MM_PATH_CUSTOMER_CSV, enc);
                String[] tmpbuf;

                while (sr.Peek() != -1)
                {
                    tmpbuf = sr.ReadLine().Split(',');
                    // Returns 1 when another non-empty card id, not idm, already holds this
                    // stapoid, so the customer's own row never counts as a duplicate. An empty
                    // stapoid matches any other row whose column 1 is empty.
                    if (!tmpbuf[0].Equals("") && !tmpbuf[0].Equals(idm) && tmpbuf[1].Equals(stapoid))
                    {
                        // ユーザが探索に成功したら閉じる
                        sr.Close();
                        return 1;
                    }
                } // while

                sr.Close(); // ユーザが探索に失敗したら閉じる
            }
            catch (Exception e)
            {
                // Errors, including a missing master, return 0, the same as no duplicate.
                String s = e.Message;
            }
            finally
            {
            }

            return 0;
        }

         /// <summary>
         /// 新しい鍵で、データを暗号化する
         /// </summary>
         /// <param name="sKeyOld"></param>
         /// <param name="sKeyNew"></param>
         /// <returns></returns>
         public String convertCrypt(String sKeyOld, String sKeyNew)
         {
             MmDef mmdef = new MmDef();

             // 顧客データベースを読み込んで、新しい鍵で書き直します

             String[] tmpbuf;
             // The capacity is fixed at 100000 rows. Overflow throws, is returned as an error, and
             // leaves the master unchanged.
             String[] allrows = new String[100000];
             TblCustomer tbl;
             int j = 0; // 行数

             string errorcode = null;
             
             StreamReader sr = null;
             try
             {
     
                System.Text.Encoding enc = System.Text.Encoding.GetEncoding("Shift_JIS");
                sr = new StreamReader(mmdef.MM_PATH_CUSTOMER_CSV, enc);
                
                while (sr.Peek() != -1)
                {
                    tmpbuf = sr.ReadLine().Split(',');
                    if (tmpbuf[0].Equals("")) { continue; }
                    tbl = readTable(tmpbuf);
                    // An empty old key treats rows as plain text, and an empty new key writes them
                    // plain. An empty key on one side therefore encrypts or decrypts the whole
                    // master.
                    if (!sKeyOld.Equals(""))
                    {
                        // decrypt and encrypt change tbl in place, so their return values are not
                        // needed.
                        decrypt(tbl, sKeyOld);
                    }
                    if (!sKeyNew.Equals(""))
                    {
                        encrypt(tbl, sKeyNew);
                    }
                    // writeTable2 keeps each row's stored update time instead of stamping the
                    // current one.
                    allrows[j] = writeTable2(tbl);
                    
                    j++;
                } // while

                sr.Close();
                int linenum = j;

                // The master is overwritten only after every row was converted. A thrown error
                // during the read leaves it as it was.
                StreamWriter sw = new StreamWriter(mmdef.MM_PATH_CUSTOMER_CSV, false, enc);

          
                j = 0;
                for (; j < linenum; j++)
                {
                    sw.WriteLine(allrows[j]);
                }
                sw.Close();

            }
             
             catch (Exception e)
            {
                errorcode = "E:M0007-1:" + e.Message;//データベースにアクセスできない
                return errorcode;
            }
            
            finally
             {
                 if (sr != null) { sr.Close(); }
             }
            return errorcode;
        }

        /// <summary>
        /// DESからAESに変換する
        /// </summary>
        /// <param name="sKeyOld"></param>
        /// <param name="sKeyNew"></param>
        /// <returns></returns>
        public String convertV1toV2(String sKeyOld, String sKeyNew)
        {
            MmDef mmdef = new MmDef();

            // 顧客データベースを読み込んで、新しい方式で書き直します

            String[] tmpbuf;
            String[] allrows = new String[100000];
            TblCustomer tbl;
            int j = 0; // 行数

            string errorcode = null;

            StreamReader sr = null;
            try
            {

                System.Text.Encoding enc = System.Text.Encoding.GetEncoding("Shift_JIS");
                sr = new StreamReader(mmdef.MM_PATH_CUSTOMER_CSV, enc);

                while (sr.Peek() != -1)
                {
                    tmpbuf = sr.ReadLine().Split(',');
                    if (tmpbuf[0].Equals("")) { continue; }
                    tbl = readTable(tmpbuf);
                    if (!sKeyOld.Equals(""))
                    {
                        // Old rows are read with decryptDes under the old key and then
                        // re-encrypted by encrypt under the new key. Empty keys skip a step, as in
                        // convertCrypt.
                        decryptDes(tbl, sKeyOld); // v１の方式で解読
                    }
                    if (!sKeyNew.Equals(""))
                    {
                        encrypt(tbl, sKeyNew); // v2で暗号化
                    }
                    // This uses writeTable, so unlike convertCrypt every row's update time becomes
                    // the conversion time.
                    allrows[j] = writeTable(tbl);

                    j++;
                } // while

                sr.Close();
                int linenum = j;

                StreamWriter sw = new StreamWriter(mmdef.MM_PATH_CUSTOMER_CSV, false, enc);


                j = 0;
                for (; j < linenum; j++)
                {
                    sw.WriteLine(allrows[j]);
                }
                sw.Close();

            }

            catch (Exception e)
            {
                errorcode = "E:M0007-1:" + e.Message;//データベースにアクセスできない
                // The read happens before the write, so an error during reading leaves the master
                // unchanged.
                return errorcode;
            }

            finally
            {
                if (sr != null) { sr.Close(); }
            }
            return errorcode;
        }


        /// <summary>
        /// 構造体に変換
        /// </summary>
        /// <param name="tmpbuf"></param>
        /// <returns></returns>
        public TblCustomer readTable(String[] tmpbuf)
        {
            TblCustomer tbl = new TblCustomer();
            // Columns 0 to 13 and 15 to 17 are always read, so a line needs at least 18 fields or
            // this throws IndexOutOfRangeException. Column 14 is never read.
            tbl.id = tmpbuf[0];
            tbl.stapoid = tmpbuf[1];
            tbl.name = tmpbuf[2];
            tbl.zip = tmpbuf[3];
            tbl.address = tmpbuf[4];
            tbl.tel = tmpbuf[5];
            // A single leading apostrophe is removed from column 5, so '0312345678 becomes
            // 0312345678 before import checks for the leading 0.
            if (Regex.IsMatch( tbl.tel ,"^'" )){
                tbl.tel = tbl.tel.Substring(1);
            }
            tbl.sex = tmpbuf[6];
            tbl.birth = tmpbuf[7];
            tbl.mail_address = tmpbuf[8];
            tbl.memo1 = tmpbuf[9];
            tbl.memo2 = tmpbuf[10];
            tbl.memo3 = tmpbuf[11];
            tbl.age = tmpbuf[12];
            tbl.rank = tmpbuf[13];
            
            tbl.furigana = tmpbuf[15];
            tbl.notifyMailFlg = tmpbuf[16];
            tbl.create_datetime = tmpbuf[17];
            // Optional groups are read only when the line is long enough: 20 fields add company
            // and division, 22 add kcode and initial_date, and 27 add attr1 to attr5. Otherwise
            // those properties keep whatever TblCustomer starts with.
            if (tmpbuf.Length >= 20)
            {
                tbl.company = tmpbuf[18];
                tbl.division = tmpbuf[19];
            }
            if (tmpbuf.Length >= 22)
            {
                tbl.kcode = tmpbuf[20];
                tbl.initial_date = tmpbuf[21];
            }
            if (tmpbuf.Length >= 27)
            {
                tbl.attr1 = tmpbuf[22];
                tbl.attr2 = tmpbuf[23];
                tbl.attr3 = tmpbuf[24];
                tbl.attr4 = tmpbuf[25];
                tbl.attr5 = tmpbuf[26];
            }
            return tbl;
        }

        /// <summary>
        /// 構造体から変換
        /// </summary>
        /// <param name="tbl"></param>
        /// <returns></returns>
        public String writeTable(TblCustomer tbl)
        {
            DateTime dt_now = DateTime.Now;
            String now_datetime = dt_now.ToString("yyyy.MM.dd HH:mm:ss");

            // Always writes 27 columns in readTable's order, with column 14 left empty (the ,,
            // after rank). Column 17 is set to the current time, ignoring tbl.create_datetime.
            // Values are joined without quoting and readers split on every comma, so columns line
            // up only while no value contains a comma.
            String writebuf = tbl.id + "," + tbl.stapoid + "," + tbl.name + "," + tbl.zip + "," + tbl.address + "," + tbl.tel + "," + tbl.sex + "," + tbl.birth + "," + tbl.mail_address + "," + tbl.memo1 + "," + tbl.memo2 + "," + tbl.memo3 + "," + tbl.age + "," + tbl.rank + ",," + tbl.furigana + "," + tbl.notifyMailFlg + "," + now_datetime + "," + tbl.company + "," + tbl.division + "," + tbl.kcode + "," + tbl.initial_date + "," + tbl.attr1 + "," + tbl.attr2 + "," + tbl.attr3 + "," + tbl.attr4 + "," + tbl.attr5;
            return writebuf;
        }

        /// <summary>
        /// 構造体から変換(create_datetimeはそのまま保存する）
        /// </summary>
        /// <param name="tbl"></param>
        /// <returns></returns>
        public String writeTable2(TblCustomer tbl)
        {
            // Builds the same 27-column line as writeTable, except that column 17 is
            // tbl.create_datetime as it was read from the file.
            String writebuf = tbl.id + "," + tbl.stapoid + "," + tbl.name + "," + tbl.zip + "," + tbl.address + "," + tbl.tel + "," + tbl.sex + "," + tbl.birth + "," + tbl.mail_address + "," + tbl.memo1 + "," + tbl.memo2 + "," + tbl.memo3 + "," + tbl.age + "," + tbl.rank + ",," + tbl.furigana + "," + tbl.notifyMailFlg + "," + tbl.create_datetime + "," + tbl.company + "," + tbl.division + "," + tbl.kcode + "," + tbl.initial_date + "," + tbl.attr1 + "," + tbl.attr2 + "," + tbl.attr3 + "," + tbl.attr4 + "," + tbl.attr5;

            return writebuf;
        }

        /// <summary>
        /// ※CreateDateをそのまま保存する
        /// 構造体から変換
        /// </summary>
        /// <param name="tbl"></param>
        /// <returns></returns>
        public String writeTableSaveDate(TblCustomer tbl)
        {
            // Produces the same text as writeTable2, and replaceId uses it to keep each row's
            // update time.
            String writebuf = tbl.id + "," + tbl.stapoid + "," + tbl.name + "," + tbl.zip + "," + tbl.address + "," + tbl.tel + "," + tbl.sex + "," + tbl.birth + "," + tbl.mail_address + "," + tbl.memo1 + "," + tbl.memo2 + "," + tbl.memo3 + "," + tbl.age + "," + tbl.rank + ",," + tbl.furigana + "," + tbl.notifyMailFlg + "," + tbl.create_datetime + "," + tbl.company + "," + tbl.division + "," + tbl.kcode + "," + tbl.initial_date + "," + tbl.attr1 + "," + tbl.attr2 + "," + tbl.attr3 + "," + tbl.attr4 + "," + tbl.attr5;
            return writebuf;
        }


    }
}
