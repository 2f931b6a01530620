/*
 * Sends web requests through SGWebRequest and delivers each response to a caller's delegate from
 * Unity's main loop. SendRequest picks a handler by the type argument: it passes raw text through,
 * or parses the text into a JSONNode and passes null on failure. A lazily created,
 * scene-persistent component runs the coroutine that polls each request until it is done.
 */
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using DalriVex.Center.SimpleJSON;
using UnityEngine;

namespace DalriVex.Center
{
    public class BaseWebClient : MonoBehaviour
    {
        protected static int retryCount = 3;
        protected static BaseWebClient instance;

        public delegate void DResult<T>(T result);

        /// <summary>
        /// Returns the SHA-1 of the UTF-8 device identifier as lowercase hex. The 20 hash bytes
        /// give a 40-character string, so the raw platform identifier itself is never returned.
        /// </summary>
        public static string GetDeviceId()
        {
            using (var sha1 = SHA1.Create())
            {
                var hash = sha1.ComputeHash(Encoding.UTF8.GetBytes(SystemInfo.deviceUniqueIdentifier));

                var stringBuilder = new StringBuilder();
                foreach (var b in hash)
                {
                    stringBuilder.Append(b.ToString("x2").ToLower());
                }

                return stringBuilder.ToString();
            }
        }

        /// <summary>
        /// Creates a GameObject named WebClient to host the coroutines. DontDestroyOnLoad keeps
        /// pending requests running across scene loads.
        /// </summary>
        static BaseWebClient Build()
        {
            var go = new GameObject("WebClient");
            DontDestroyOnLoad(go);

            return go.AddComponent<BaseWebClient>();
        }

        static BaseWebClient Instance
        {
            get
            {
                // Created on first use. Unity's overloaded null check also recreates it if the
                // object was destroyed.
                if (instance == null)
                    instance = Build();
                return instance;
            }
        }

        /// <summary>
        /// T must be string or JSONNode. Any other type throws before a request is sent.
        /// </summary>
        public static void SendRequest<T>(string targetUrl, string dataToSend, DResult<T> callbackGeneric, bool useZip) where T : class
        {
            if (typeof(T) == typeof(string))
            {
                var request = SGWebRequest.Send(targetUrl, dataToSend, (text) =>
                {
                    if (callbackGeneric != null)
                        (callbackGeneric as DResult<string>)(text);
                }, useZip);
                Instance.StartCoroutine(WaitForRequestResult(request));
            }
            else if (typeof(T) == typeof(JSONNode))
            {
                DResult<string> callback = (result) =>
                {
                    var parsed = false;
                    try
                    {
                        if (!string.IsNullOrEmpty(result))
                        {
                            var jsonNode = JSONNode.Parse(result);
                            parsed = true;
                            if (callbackGeneric != null)
                                (callbackGeneric as DResult<JSONNode>)(jsonNode);
                            // The return, or parsed when the callback throws, skips the null
                            // callback below, so a parsed result is delivered only once.
                            return;
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }

                    // Reached for null or empty text, or when parsing throws. The caller then
                    // receives null instead of a node.
                    if (callbackGeneric != null && !parsed)
                        (callbackGeneric as DResult<JSONNode>)(null);
                };

                Debug.Log("Post targetUrl: " + targetUrl);
                var request = SGWebRequest.Send(targetUrl, dataToSend, (text) => callback(text), useZip);
                Instance.StartCoroutine(WaitForRequestResult(request));
            }
            else
                throw new NotImplementedException("SendRequest cant recive type " + typeof(T));
        }

        /// <summary>
        /// Checks IsDone once per fixed update. When the request is done, it passes null to the
        /// result's Callback if an exception was recorded, and otherwise passes its Text.
        /// </summary>
        static IEnumerator WaitForRequestResult(SGWebRequest.RequestResult result)
        {
            while (!result.IsDone)
            {
                yield return new WaitForFixedUpdate();
            }

            if (result.Exception != null)
            {
                if (result.Callback != null)
                    result.Callback(null);
            }
            else
            {
                if (result.Callback != null)
                    result.Callback(result.Text);
            }
        }
    }
}
