/*
 * Turns a string's UTF-8 bytes into an MD5 digest written as uppercase hex.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace DallaRo.Network.Server.DataBase.Tools
{
    public class MD5Tool
    {
        public static String GetMD5(String str)
        {
            //把字符串生成 byte数组
            byte[] bytes = UTF8Encoding.UTF8.GetBytes(str);

            byte[] result;
            using (MD5 md5 = new MD5CryptoServiceProvider())
                result = md5.ComputeHash(bytes);
            // BitConverter gives dash-separated pairs such as "0A-1B", so removing the dashes
            // leaves 32 uppercase hex characters.
            return BitConverter.ToString(result).Replace("-", "");
        }
    }
}
