/*
 * Static helpers for local networking: finding this machine's IPv4 address, checking and parsing
 * dotted IPv4 strings, and reading Unity's reachability state.
 */
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using System.Text.RegularExpressions;

/// <summary>
/// 网络相关工具类
/// </summary>
public class NetworkUtil
{    
    /// <summary>
    /// 本机局域网IP地址
    /// </summary>
    public static string LocalhostIP
    {
        get
        {
            string result = string.Empty;
            try
            {
                IPAddress[] addrList = Dns.GetHostEntry(Dns.GetHostName()).AddressList;
                //通过循环来查找
                for (int i = 0; i < addrList.Length; i++)
                {
                    if (addrList[i].AddressFamily == AddressFamily.InterNetwork)
                    {
                        // The loop does not break, so when there are several IPv4 addresses the
                        // last one in AddressList wins; with none, or on a DNS error, the result
                        // stays empty.
                        result = addrList[i].ToString();
                    }
                }
            }
            catch (System.Exception ex)
            {
                Debug.Log(ex.Message);
            }
            return result;
        }
    }

    /// <summary>
    /// 检测是否是合法的IP地址
    /// </summary>
    /// <param name="ip"></param>
    /// <returns></returns>
    public static bool IsValidIP(string ip)
    {
        Regex regex = new Regex(@"^((?:(?:25[0-5]|2[0-4]\d|((1\d{2})|([1-9]?\d)))\.){3}(?:25[0-5]|2[0-4]\d|((1\d{2})|([1-9]?\d))))\z");
        return regex.IsMatch(ip);
    }

    /// <summary>
    /// 创建一个新的IPEndPoint
    /// </summary>
    /// <param name="ip"></param>
    /// <param name="port"></param>
    /// <returns></returns>
    public static IPEndPoint CreateIPEndPoint(string ip, int port)
    {
        // IPAddress.Parse throws FormatException for text it cannot parse, so IsValidIP can be
        // used to check the string first.
        return new IPEndPoint(IPAddress.Parse(ip), port);
    }

    /// <summary>
    /// 获取网络状态
    /// </summary>
    /// <returns>网络状态</returns>
    public static NetworkReachability GetNetStatus()
    {
        return Application.internetReachability;
    }
}
