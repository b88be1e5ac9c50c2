/*
 * Encrypts and decrypts single text fields as Base64 strings. crypt hashes the key string with
 * SHA-256 into a 256-bit AES key, draws a fresh IV each time and puts it in front of the
 * ciphertext. decrypt takes the first 16 bytes back off as that IV. decryptDes reads an older DES
 * format whose key and IV both come from the key string's first 8 bytes. encrypt_for_url escapes
 * crypt's output for use in a query string.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace valtavex
{
    /// <summary>
    /// CSVの項目を暗号化・復号化する。暗号文はBase64なので、カンマも改行も含まない。
    /// </summary>
    class MmCrypt
    {
        public MmCrypt()
        {
        }

        //**
        //* AESで暗号化する（先頭16バイトがIV）
        //**
        public string crypt(string sKey, string str)
        {
            // Null and empty strings are returned as they are, so blank CSV cells stay blank after
            // encryption.
            if (str == null || str == "")
            {
                return str;
            }
            using (Aes aes = Aes.Create())
            {
                aes.Key = makeKey(sKey);
                // A new random IV on each call means the same text encrypts differently each time.
                // The IV travels in the output, so decrypt needs nothing else.
                aes.GenerateIV();
                byte[] plain = Encoding.UTF8.GetBytes(str);
                byte[] enc = aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length);
                byte[] all = new byte[aes.IV.Length + enc.Length];
                Buffer.BlockCopy(aes.IV, 0, all, 0, aes.IV.Length);
                Buffer.BlockCopy(enc, 0, all, aes.IV.Length, enc.Length);
                // For example, the 5-byte "hello" pads to 16 bytes of ciphertext. With the 16-byte
                // IV that makes 32 bytes, or 44 Base64 characters.
                return Convert.ToBase64String(all);
            }
        }

        //**
        //* AESで復号化する（復号できないデータは"ErrorData:"を付けて返す）
        //**
        public string decrypt(string sKey, string str)
        {
            if (str == null || str == "")
            {
                return str;
            }
            try
            {
                byte[] all = Convert.FromBase64String(str);
                using (Aes aes = Aes.Create())
                {
                    aes.Key = makeKey(sKey);
                    byte[] iv = new byte[16];
                    Buffer.BlockCopy(all, 0, iv, 0, 16);
                    aes.IV = iv;
                    // Input shorter than 16 bytes, a wrong key or bad padding throws here, and the
                    // handler below catches it.
                    byte[] plain = aes.CreateDecryptor().TransformFinalBlock(all, 16, all.Length - 16);
                    return Encoding.UTF8.GetString(plain);
                }
            }
            catch (Exception)
            {
                // Failures return the original text behind the "ErrorData:" prefix instead of
                // throwing, so the stored value is still visible to callers.
                return "ErrorData:" + str;
            }
        }

        //**
        //* 旧方式（DES、鍵の先頭8バイトを鍵とIVに使用）で復号化する
        //**
        public string decryptDes(string sKey, string str)
        {
            if (str == null || str == "")
            {
                return str;
            }
            try
            {
                byte[] key = new byte[8];
                byte[] keySrc = Encoding.UTF8.GetBytes(sKey);
                // Key strings shorter than 8 bytes leave the rest of key as zeros, and longer ones
                // are cut to 8 bytes.
                Buffer.BlockCopy(keySrc, 0, key, 0, Math.Min(8, keySrc.Length));
                byte[] data = Convert.FromBase64String(str);
                using (DES des = DES.Create())
                {
                    byte[] plain = des.CreateDecryptor(key, key).TransformFinalBlock(data, 0, data.Length);
                    return Encoding.UTF8.GetString(plain);
                }
            }
            catch (Exception)
            {
                return "ErrorData:" + str;
            }
        }

        //**
        //* URLに付けて送る値を暗号化する
        //**
        public string encrypt_for_url(string str, string sKey)
        {
            // Argument order is (value, key), the reverse of crypt. Escaping turns Base64's '+',
            // '/' and '=' into %2B, %2F and %3D.
            return Uri.EscapeDataString(crypt(sKey, str));
        }

        // 鍵文字列からAESの鍵（256bit）を作る
        private byte[] makeKey(string sKey)
        {
            using (SHA256 sha = SHA256.Create())
            {
                // The SHA-256 digest is always 32 bytes, so key strings of any length give a valid
                // AES-256 key.
                return sha.ComputeHash(Encoding.UTF8.GetBytes(sKey));
            }
        }
    }
}
