using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class HttpManager : MonoBehaviour {

    public static HttpManager instance { get; private set; }
    public static string API_URL { get { return GameConfig.configFile["CmsApiUrl"]; } }

    // Use this for initialization
    void Awake() {
        instance = this;
    }

    public void GetJsonString(string url, Action<string, string> callback) {

        StartCoroutine(GetJsonStringAsync(API_URL + url, callback));
    }

    IEnumerator GetJsonStringAsync(string url, Action<string, string> callback) {
        using (UnityWebRequest request = UnityWebRequest.Get(url)) {
            yield return request.Send();

            if (request.isDone) {
#if UNITY_EDITOR
                Debug.Log(request.downloadHandler.text);
#endif
                if (!(request.isNetworkError || request.isHttpError)) {
                    callback(request.downloadHandler.text, null);
                } else {
                    callback(null, request.error);
                }
            } else {
                callback(null, request.error);
            }
        }
    }
    
}


public class HttpMessage {

    public int status;
    public string message;
    public string data;

}
