/*
 * Reads and rewrites encrypted Shift_JIS mail body files. getMailBody decrypts a caller-given file
 * line by line with MmDef's current key and returns the lines joined by newlines, or null on any
 * exception. convertMailBody rewrites a file in place from an old key to a new one, keeping only
 * each line's first comma field and dropping lines where that field is empty.
 */
using System;
using System.Text;
using System.IO;

namespace valtavex
{
    class DbMailBody
    {
        public DbMailBody()
        {
        }

        /// <summary>
        /// Follows the same reading rules as the automatic body reader, but takes the path from the
        /// caller. A missing or unreadable file gives null rather than an empty string.
        /// </summary>
        public string getMailBody(string filename)
        {
            MmDef mmdef = new MmDef();
            MmCrypt mmcrypt = new MmCrypt();

            // 暗号化されたファイルの読み込み
            string retstr = "";
            int count = 0;
            StreamReader sr = null;
            try
            {
                Encoding enc = Encoding.GetEncoding("Shift_JIS");
                sr = new StreamReader(filename, enc);

                while (sr.Peek() != -1)
                {
                    if (count == 0)
                    {
                        retstr += mmcrypt.decrypt(mmdef.getSkey(), sr.ReadLine());
                    }
                    else
                    {
                        retstr += System.Environment.NewLine + mmcrypt.decrypt(mmdef.getSkey(), sr.ReadLine());
                    }
                    count += 1;
                }
                sr.Close();
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                if (sr != null)
                {
                    sr.Close();
                }
            }

            return retstr;
        }

        // セキュリティキー変更の際に呼ばれる。
        public void convertMailBody(string filename, string sKeyOld, string sKeyNew)
        {
            MmCrypt mmcrypt = new MmCrypt();


            int count = 0;
            if (!(File.Exists(filename)))
            {
                // ファイルが存在しないなら何もしない。
                return;
            }

            // 暗号化されたファイルの読み込み
            Encoding enc = Encoding.GetEncoding("Shift_JIS");
            StreamReader sr = new StreamReader(filename, enc);

            string[] strretarr = new string[1000];
            string[] tmparr;

            while (sr.Peek() != -1)
            {
                // Only the text before the first comma is kept, so the line "abc,def" becomes
                // "abc".
                tmparr = sr.ReadLine().Split(',');

                // Empty lines and lines starting with a comma are dropped, so count tracks only
                // kept lines and the rewritten file has no blank lines.
                if (!(tmparr[0].Equals(""))) // 改行の場合は除く。
                {
                    // With an empty old key the field is taken as plain text, so a plain file can
                    // be encrypted by passing an empty old key.
                    if (!(sKeyOld.Equals("")))
                    {
                        tmparr[0] = mmcrypt.decrypt(sKeyOld, tmparr[0]);
                    }
                    // An empty new key means the line is written as plain text.
                    if (!(sKeyNew.Equals("")))
                    {
                        strretarr[count] = mmcrypt.crypt(sKeyNew, tmparr[0]);
                    }
                    else
                    {
                        strretarr[count] = tmparr[0];
                    }
                    count += 1;
                }
            }
            sr.Close();

            // All lines are buffered and the reader is closed before the same path is reopened
            // below, because the writer is opened with append false and truncates the file.
            int loopmax = count;

            // 暗号化されたファイルに書込
            StreamWriter sw = new StreamWriter(filename, false, enc);

            for (count = 0; count < loopmax; count++)
            {
                // WriteLine ends every line, including the last, with a newline; the readers' Peek
                // loop stops there and does not produce an extra empty line.
                sw.WriteLine(strretarr[count]);
            }

            sw.Close();
        }
    }
}
