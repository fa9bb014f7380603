/*
 * Sends requests to the game server, with each url appended to baseAddress. The async methods run
 * a UnityWebRequest coroutine on this MonoBehaviour and call back with success and either the
 * reply text or the error text. Send is the blocking variant and uses one shared HttpClient. The
 * GET helpers are thin wrappers over the same coroutine.
 */
using System;
using System.Collections;
using System.Net.Http;
using System.Text;
using DallaRo.Network.Server.Models;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// 向游戏服务器发送请求：地址相对于baseAddress，请求体为LitJson文本，回复为ReturnMessage的Json
/// </summary>
public class HttpSendManager : MonoBehaviour
{
    public static HttpSendManager instance { get; private set; }

    /// <summary>
    /// 游戏服务器地址，以“/”结尾，由场景设置
    /// </summary>
    public string baseAddress = "http://127.0.0.1:8082/";

    /// <summary>
    /// Static, so every instance and every Send call share one client and its connections.
    /// </summary>
    static readonly HttpClient s_HttpClient = new HttpClient();

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// 异步发送，回调在主线程：成功时为回复文本，失败时为错误信息
    /// </summary>
    public void SendAsync(string url, JsonString body, string method, Action<bool, string> callback)
    {
        // A null body uploads nothing; anything else is serialized by LitJson before the coroutine
        // starts.
        string json = body == null ? null : LitJson.JsonMapper.ToJson(body);
        StartCoroutine(SendAsync_Coroutine(url, json, method, callback));
    }

    /// <summary>
    /// 同步发送，返回回复文本，无法连接时返回空串
    /// </summary>
    public string Send(string url, string body, string method)
    {
        // baseAddress is joined to url as text, so url should not begin with a slash.
        var request = new HttpRequestMessage(new HttpMethod(method), baseAddress + url);
        if (!string.IsNullOrEmpty(body))
        {
            request.Content = new StringContent(body, Encoding.UTF8, "application/json");
        }
        try
        {
            using (HttpResponseMessage response = s_HttpClient.Send(request))
            {
                // Blocks the calling thread until the whole reply is read. The status code is not
                // checked, so an error response still returns its body text.
                return response.Content.ReadAsStringAsync().Result;
            }
        }
        catch (Exception e)
        {
            Debug.LogError(e.Message);
            // Only a thrown exception, such as a failed connection, gives the empty string.
            return string.Empty;
        }
    }

    /// <summary>
    /// 发送GET请求，不关心回复
    /// </summary>
    public void SendGetAysnc(string url)
    {
        StartCoroutine(SendAsync_Coroutine(url, null, "GET", null));
    }

    /// <summary>
    /// GET请求回复的文本，失败时为null
    /// </summary>
    public void GetJsonString(string url, Action<string> callback)
    {
        // Maps failure to a null text, so the caller cannot see the error message.
        StartCoroutine(SendAsync_Coroutine(url, null, "GET", (succeed, text) => callback(succeed ? text : null)));
    }

    IEnumerator SendAsync_Coroutine(string url, string json, string method, Action<bool, string> callback)
    {
        using (UnityWebRequest request = new UnityWebRequest(baseAddress + url, method))
        {
            request.downloadHandler = new DownloadHandlerBuffer();
            if (json != null)
            {
                request.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(json));
                request.SetRequestHeader("Content-Type", "application/json");
            }
            yield return request.Send();

            // Fire-and-forget requests still run to completion; only the reply is ignored.
            if (callback == null)
            {
                yield break;
            }
            if (request.isNetworkError || request.isHttpError)
            {
                callback(false, request.error);
            }
            else
            {
                callback(true, request.downloadHandler.text);
            }
        }
    }
}
