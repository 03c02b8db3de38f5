/*
 * Produces lowercase hex digests: MD5 of a byte array or of a whole file, and HMAC-SHA1 signatures
 * for outgoing request data. Both encodeRequest overloads turn their input into UTF-8 bytes and
 * Base64-encode them. They pass that Base64 text to buildArkSign, which keys HMAC-SHA1 with the
 * given key or, when none is given, with the static m_sKey. Every digest is rendered by the same
 * loop, two hex characters per byte.
 */
using UnityEngine;
using System.Security.Cryptography;
using System.Text;
using System;
using System.IO;

/// <summary>
/// 資料加密處理函數集
/// </summary>
public class BaseFunc_Crypt
{
    /// <summary>
    /// 字串MD5值
    /// </summary>
    /// <param name="data">string</param>
    /// <returns>Byte 陣列</returns>
    public static string GetMD5Hash(byte[] data)
    {
        // A null array yields an empty string instead of a hash, the same result
        // GetMD5HashFromFile gives for an empty path.
        if (null == data)
        {
            return string.Empty;
        }

        System.Security.Cryptography.MD5 md5Hasher = new MD5CryptoServiceProvider();
        byte[] md5Bytes = md5Hasher.ComputeHash(data);

        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < md5Bytes.Length; i++)
        {
            // "x2" writes each byte as two lowercase hex digits, so 0x0A becomes "0a" and the
            // 16-byte MD5 becomes a 32-character string.
            sb.Append(md5Bytes[i].ToString("x2"));
        }

        return sb.ToString();
    }


    /// <summary>
    /// 檔案MD5值
    /// </summary>
    /// <param name="strFilePath">String filePath</param>
    /// <returns>string</returns>
    public static string GetMD5HashFromFile(string strFilePath)
    {
        if (string.IsNullOrEmpty(strFilePath))
        {
            return string.Empty;
        }
        // FileMode.Open requires the file to exist; ComputeHash reads the stream to its end before
        // the file is closed.
        FileStream file = new FileStream(strFilePath, FileMode.Open);
        System.Security.Cryptography.MD5 md5 = new MD5CryptoServiceProvider();
        byte[] retVals = md5.ComputeHash(file);
        file.Close();
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < retVals.Length; i++)
        {
            sb.Append(retVals[i].ToString("x2"));
        }

        return sb.ToString();
    }


    /// string data,string sKey
    public static string encodeRequest(JSON requestData, string sKey = null)
    {
        // A null or empty key falls back to m_sKey; buildArkSign applies the same rule again.
        if (string.IsNullOrEmpty(sKey))
        {
            sKey = m_sKey;
        }

        string data = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(requestData.serialized));

        // Only the hex signature of the Base64 text is returned, not the Base64 payload itself.
        string sSendSign = buildArkSign(data, sKey);

        return sSendSign;
    }

    public static string encodeRequest(string _sCode, string sKey = null)
    {
        if (string.IsNullOrEmpty(sKey))
        {
            sKey = m_sKey;
        }

        string data = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(_sCode));

        string sSendSign = buildArkSign(data, sKey);

        return sSendSign;
    }

    #region private funciotn
    //frist one  Sha1
    static string m_sKey = "YOUR_SIGN_KEY";

    static string buildArkSign(string data, string sKey = null)
    {
        if (string.IsNullOrEmpty(sKey))
        {
            sKey = m_sKey;
        }
        // The key is taken as UTF-8 bytes. The data is Base64 text, so it holds only ASCII
        // characters. The 20-byte HMAC-SHA1 result becomes 40 hex characters.
        HMACSHA1 hmac_sha1 = new HMACSHA1(Encoding.UTF8.GetBytes(sKey));
        byte[] signature_bytes = hmac_sha1.ComputeHash(Encoding.Default.GetBytes(data));
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < signature_bytes.Length; i++)
        {
            sb.Append(signature_bytes[i].ToString("x2"));
        }
        return sb.ToString();
    }
    /// second one 


    static string buildSHA1(string data, string sKey = null)
    {
        if (string.IsNullOrEmpty(sKey))
        {
            sKey = m_sKey;
        }
        // Same steps as buildArkSign, so it gives the same result for the same data and key.
        HMACSHA1 hmac_sha1 = new HMACSHA1(Encoding.UTF8.GetBytes(sKey));
        byte[] signature_bytes = hmac_sha1.ComputeHash(Encoding.Default.GetBytes(data));
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < signature_bytes.Length; i++)
        {
            sb.Append(signature_bytes[i].ToString("x2"));
        }
        return sb.ToString();
    }

    #endregion
}
