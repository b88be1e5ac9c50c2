/*
 * Reads the automatic mail body file at MmDef's fixed path as Shift_JIS text. Each line is
 * decrypted with the key from MmDef.getSkey, and the lines are joined with the platform newline.
 * Any exception while opening or reading returns null, so callers must tell null apart from an
 * empty body.
 */
using System;
using System.Text;
using System.IO;

namespace valtavex
{
    class DbAutoMailBody
    {
        public DbAutoMailBody()
        {
        }

        public string getAutoMailBody()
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
                sr = new StreamReader(mmdef.MM_PATH_AUTO_MAIL_BODY, enc);

                while (sr.Peek() != -1)
                {
                    // Only the first line has no separator before it, so leading empty lines are
                    // kept.
                    if (count == 0)
                    {
                        retstr += mmcrypt.decrypt(mmdef.getSkey(), sr.ReadLine());
                    }
                    else
                    {
                        // Lines "A", "B", "C" decrypt and join as A + NewLine + B + NewLine + C,
                        // with no trailing newline.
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
    }
}
