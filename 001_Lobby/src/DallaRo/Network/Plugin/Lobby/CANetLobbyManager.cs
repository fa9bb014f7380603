/*
 * Wraps a lobby web API as Unity coroutines: each method appends an endpoint name, and sometimes
 * query parameters, to webApiUrl, sends a GET or POST through UnityWebRequest and yields until it
 * completes. Results reach callers through Action callbacks rather than return values, so callers
 * run these with StartCoroutine and read data inside the callback. The update and remove calls
 * post a one-space form body and ignore the response. serverIP is stored but not read by any
 * method here.
 */
using DallaRo.Network.Common;
using DallaRo.Network.Common.Models.Lobby;
using DallaRo.Network.Common.Utils;
using SuperSocket.ClientEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.Networking;

namespace DallaRo.Network.Plugin.Lobby
{
    public class CANetLobbyManager
    {
        /// <summary>
        /// Endpoint names are concatenated directly onto this value, so it must already end with a
        /// path separator.
        /// </summary>
        public readonly string webApiUrl;
        public readonly string serverIP;

        public CANetLobbyManager(string pApiUrl,string pServerIP)
        {
            this.webApiUrl = pApiUrl;
            this.serverIP = pServerIP;
        }

        public IEnumerator GetConcurrentUserCount(Action<int> action)
        {
            using (UnityWebRequest www = UnityWebRequest.Get(webApiUrl + "GetConcurrentUserCount"))
            {
                yield return www.Send();
                string txt = www.downloadHandler.text;
                int targetNum = -1;
                // When the text does not parse, TryParse overwrites the -1 with 0, so "42" yields
                // 42 but an empty or non-numeric body yields 0.
                int.TryParse(txt, out targetNum);
                action(targetNum);
            }
        }

        public IEnumerator UpdateRoomPlayerCount(string roomID,int count)
        {
            // The room ID and count travel in the query string; the single-space string is only
            // the form body Post requires.
            using (UnityWebRequest www = UnityWebRequest.Post(webApiUrl + "UpdateRoomPlayerCount?roomID=" + roomID+ "&count="+count," "))
            {
                yield return www.Send();
            }
        }

        public IEnumerator UpdateRoomState(string roomID,int stateCode)
        {
            using (UnityWebRequest www = UnityWebRequest.Post(webApiUrl + "UpdateRoomState?roomID=" + roomID+ "&stateCode="+stateCode," "))
            {
                yield return www.Send();
            }
        }
        //CreateRoom
        public IEnumerator CreateRoom(GameRoomInfo gameRoomInfo,Action<int> action)
        {
            Debug.Log(gameRoomInfo);
            int result = 0;

            // The room object is turned into a dictionary and sent as form fields.
            using (UnityWebRequest www =  UnityWebRequest.Post(webApiUrl + "CreateRoom",FormatterHelper.SerializeToDictionary(gameRoomInfo)))
            {
                yield return www.Send();
                // The callback gets 1 only when there is neither a network nor an HTTP error,
                // otherwise 0, and it runs in both cases.
                if (!www.isNetworkError && !www.isHttpError)
                {
                    result = 1;
                }
                action(result);
            }
        }

        //RemoveRoom
        public IEnumerator RemoveRoom(string roomID)
        {
            using (UnityWebRequest www = UnityWebRequest.Post(webApiUrl + "RemoveRoom?roomID="+ roomID, " "))
            {
                yield return www.Send();
            }
        }

        //RemoveAllRooms
        public IEnumerator RemoveAllRooms()
        {
            using (UnityWebRequest www = UnityWebRequest.Post(webApiUrl + "RemoveAllRooms", " "))
            {
                yield return www.Send();
            }
        }

        //GetServerExternalIP
        public IEnumerator GetServerExternalIP(Action<string> action)
        {
            using (UnityWebRequest www = UnityWebRequest.Get(webApiUrl + "GetOuterIp"))
            {
                yield return www.Send();
                string ip = www.downloadHandler.text;
                Debug.Log("获得到服务器公网IP："+ip);
                action(ip);
            }
        }


        public IEnumerator GetRoomList(Action<List<GameRoomInfo>> action)
        {
            using (UnityWebRequest www = UnityWebRequest.Get(webApiUrl + "GetRoomList"))
            {
                yield return www.Send();
                // Only network errors are checked, so an HTTP error body still reaches FromJson;
                // on a network error the callback is never invoked and the error is only logged.
                if (!www.isNetworkError)
                {
                    if (www.downloadHandler != null)
                    {
                        string txt = www.downloadHandler.text;
                        List<GameRoomInfo> list = FormatterHelper.FromJson<GameRoomInfo>(txt);
                        action(list);
                    }
                }
                else
                {
                    Debug.Log(www.error);
                }
            }
        }

        public IEnumerator UpdateRoomPing(string roomID, int ping)
        {
            // Same pattern as the other update calls, carrying the ping value as a query
            // parameter.
            using (UnityWebRequest www = UnityWebRequest.Post(webApiUrl + "UpdateRoomPing?roomID=" + roomID + "&ping=" + ping, " "))
            {
                yield return www.Send();
            }
        }
    }
}
