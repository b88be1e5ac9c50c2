using System;
using System.Text;
using System.IO;

using valtavex;

namespace valtavex
{
    class DbAutoMailBody
    {
        public DbAutoMailBody()
        {
        }

        /// <summary>
        /// Reads the auto-mail template, decrypting it line by line with the current key and
        /// joining lines with newlines; any error returns null.
        /// </summary>
        public string getAutoMailBody()
        {
            MmDef mmdef = new MmDef();
            MmCrypt mmcrip = new MmCrypt();

            // 暗号化されたファイルの読み込み
            string retstr = "";
            int count = 0;
            try
            {
                Encoding enc = Encoding.GetEncoding("Shift_JIS");
                StreamReader sr = new StreamReader(mmdef.MM_PATH_AUTO_MAIL_BODY, enc);

                while (sr.Peek() != -1)
                {
                    // An empty retstr here puts no separator first, so if the first lines decrypt
                    // to empty text, later lines are joined without their newlines.
                    if (retstr == "")
                    {
                        retstr += mmcrip.decrypt(mmdef.getSkey(), sr.ReadLine());
                    }
                    else
                    {
                        retstr += System.Environment.NewLine + mmcrip.decrypt(mmdef.getSkey(), sr.ReadLine());
                    }
                    count += 1;
                }
                sr.Close();
            }
            catch (Exception)
            {
                return null;
            }

            return retstr;
        }
    }
}
