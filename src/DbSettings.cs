/*
 * Stores named settings as name,value lines in a Shift_JIS file and reads them back, some of them
 * encrypted through MmCrypt. saveSettings reads the whole file, replaces or appends the entry and
 * rewrites the file; loadSettings scans the file for a name. loadSettingsWithDecrypt decrypts one
 * stored value. convertCrypt re-encrypts one stored value from an old key to a new one, and
 * convertV1toV2 applies it to four fixed setting names.
 */
namespace valtavex
{
    class DbSettings
    {
        public DbSettings()
        {
        }

        //**
        //* 設定一式をファイルに更新する（ない場合は作成する）
        //**
        public void saveSettings(string name, string value)
        {
            string[] tmpbuf;
            string[] inbuf = new string[10000];         //** 読み込みバッファ
            int inlen = 0;                              //** 読み込んだ行数
            bool updFlg = false;                        //** true=更新済み
            MmDef mc = new MmDef();

            System.Text.Encoding enc = System.Text.Encoding.GetEncoding("Shift_JIS");

            //** 設定ファイル読み込み
            System.IO.StreamReader rdr = null;
            try
            {
                rdr = new System.IO.StreamReader(mc.MM_PATH_VALTAVEX_INI, enc);//入力保存用CSVファイル

                while (rdr.Peek() != -1)
                {   // 読み出しバッファに読み込む

                    inbuf[inlen] = rdr.ReadLine();
                    tmpbuf = inbuf[inlen].Split(',');

                    // Every line whose name matches is replaced; all other lines are copied as
                    // read.
                    if (tmpbuf[0].Equals(name))
                    {   //何かの理由で一致していたら
                        // A value containing a comma is written as it is, but loadSettings returns
                        // only the text before that comma.
                        inbuf[inlen] = name + "," + value;
                        updFlg = true;
                    }

                    inlen++;
                    // Same as the coupon buffer: it grows when full, so every line is kept.
                    if (inlen == inbuf.Length)
                    {
                        System.Array.Resize(ref inbuf, inlen * 2);
                    }
                }
                rdr.Close();
            }
            catch (System.Exception e)
            {
                string a = e.Message;
            }
            finally
            {
                if (rdr != null)
                {
                    rdr.Close();
                }
            }

            int len = inlen;
            if (!updFlg)
            {   //** 読み込みバッファにデータがない場合は追加
                inbuf[inlen] = name + "," + value;
                len++;
            }

            //** 初期値保存用ファイル
            System.IO.StreamWriter wr = new System.IO.StreamWriter(mc.MM_PATH_VALTAVEX_INI, false, enc);//入力保存用CSVファイル

            inlen = 0;
            for (inlen = 0; inlen < len; inlen++)
            {
                wr.WriteLine(inbuf[inlen]);
            }
            wr.Close();

        }

        //**
        //* ファイルより設定情報を復号化して取得する（IDは指定しない）
        //**
        public string loadSettingsWithDecrypt(string name)
        {
            string value_dec = loadSettings(name);
            MmDef mc = new MmDef();
            MmCrypt mcrypt = new MmCrypt();
            // Decrypts with the current key from MmDef; a setting that is absent reaches decrypt
            // as an empty string.
            value_dec = mcrypt.decrypt(mc.MM_SKEY_LOCAL_PASSWD, value_dec);
            return value_dec;
        }

        //**
        //* 旧I/F->新I/Fへ設定情報の暗号化を変換
        //**
        public void convertV1toV2()
        {
            MmDef mc = new MmDef();
            // Each call rereads and rewrites the whole settings file, so the four names are
            // converted one after another.
            convertCrypt("passwd", mc.MM_SKEY_LOCAL_PASSWD_v1, mc.MM_SKEY_LOCAL_PASSWD);
            convertCrypt("urlTrs", mc.MM_SKEY_LOCAL_PASSWD_v1, mc.MM_SKEY_LOCAL_PASSWD);
            convertCrypt("urlPoint", mc.MM_SKEY_LOCAL_PASSWD_v1, mc.MM_SKEY_LOCAL_PASSWD);
            convertCrypt("urlInfo", mc.MM_SKEY_LOCAL_PASSWD_v1, mc.MM_SKEY_LOCAL_PASSWD);
        }

        //**
        //* 設定情報の暗号化を変換
        //**
        public void convertCrypt(string value, string sKeyOld, string sKeyNew)
        {
            MmCrypt mcrypt = new MmCrypt();

            string value_dec;

            // A name that is absent yields an empty string, and saveSettings then appends the
            // converted result as a new entry.
            value_dec = loadSettings(value);
            value_dec = mcrypt.decryptDes(sKeyOld, value_dec);
            value_dec = mcrypt.crypt(sKeyNew, value_dec);
            saveSettings(value, value_dec);

        }

        //**
        //* ファイルより設定セットの内容を取得する（IDは指定しない）
        //**
        public string loadSettings(string name)
        {
            string[] tmpbuf;

            MmDef mc = new MmDef();

            System.Text.Encoding enc = System.Text.Encoding.GetEncoding("Shift_JIS");
            string value = "";

            try
            {
                System.IO.StreamReader rdr = new System.IO.StreamReader(mc.MM_PATH_VALTAVEX_INI, enc);

                while (rdr.Peek() != -1)
                {
                    tmpbuf = rdr.ReadLine().Split(',');
                    // If the name appears more than once, the last line wins. A matching line with
                    // no comma throws, and the method returns an empty string.
                    if (tmpbuf[0].Equals(name))
                    {
                        value = tmpbuf[1];
                    }
                }
                rdr.Close();
            }
            catch (System.Exception e)
            {
                // A missing file or any read error gives an empty string, the same result as a
                // name that is absent.
                value = "";
                string a = e.Message;
            }

            return value;
        }
    }
}
