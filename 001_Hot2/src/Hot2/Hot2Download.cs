/*
 * Downloads one file with UnityWebRequest through UniTask, retrying after failures. Progress is
 * broadcast through Hot2EventCenter under Progress_Event together with the download's key.
 * DownloadRequestRetry drives repeated DownloadRequest calls and sets isDone once it succeeds or
 * gives up. On success, text and data hold the response body.
 */
using Cysharp.Threading.Tasks;
using System;
using UnityEngine;
using UnityEngine.Networking;

namespace Hot2
{
    public class Hot2Download
    {
        /// <summary>
        /// UnityWebRequest.timeout is in seconds, so the default allows one hour; a value of zero
        /// or less is replaced by 14400, four hours.
        /// </summary>
        public const int Timeout = 3600;
        public const string Progress_Event = "Progress_Event";

        public string key = "filename";
        public int timeout = Timeout;

        public int retry = 3;

        bool _isDone = false;
        public bool isDone { get { return _isDone; } }

        float _progress = 0;
        public float progress { get { return _progress; } }

        string _text = "";
        public string text { get { return _text; } }

        public string url = "";
        public string fileUrl = "";

        byte[] _data;
        public byte[] data { get{return _data; } }

        public Hot2Download() { }
        public Hot2Download(string _key, int _timeout)
        {
           key = _key;
           timeout = _timeout;
        }

        public async UniTask<bool> DownloadRequestRetry()
        {
            _isDone = false;

            var isSucceed = false;
            while (!isSucceed)
            {
                isSucceed = await DownloadRequest();
                if(isSucceed)
                {
                    _isDone = true;

                    return true;
                }

                // Counts down once per failed attempt: starting from 3, the third failure returns
                // false, after two 5-second waits.
                retry--;
                if(retry == 0)
                {
                    _isDone = true;

                    return false;
                }

                // 重试间隔
                await UniTask.Delay(TimeSpan.FromSeconds(5));
            }

            _isDone = true;

            return true;
        }

        async UniTask<bool> DownloadRequest()
        {
            _progress = 0;
            try
            {
                // The URL is resolved from key only once and kept, so retries reuse it.
                if (string.IsNullOrEmpty(fileUrl))
                {
                    fileUrl = Hot2LoadAB2Config.GetURL(key);
                }

                Debug.Log(fileUrl);

                using UnityWebRequest request = UnityWebRequest.Get(fileUrl);

                request.timeout = timeout > 0 ? timeout : 14400;
                url = request.url;

                Debug.Log(url);

                // CreateOnlyValueChanged reports only changed values, and each report updates
                // progress and broadcasts it. Any exception from sending or awaiting goes to the
                // catch and counts as a failed attempt.
                await request.SendWebRequest().ToUniTask(Cysharp.Threading.Tasks.Progress.CreateOnlyValueChanged<float>(delegate(float x)
                {
                    this._progress = x;
                    SendProgressEvent();
                }));

                _progress = 1;
                // The handler is read here, before the using declaration disposes the request at
                // the end of the method.
                _text = request.downloadHandler.text;
                _data = request.downloadHandler.data;

                return true;
            }
            catch (Exception e)
            {
                Debug.LogError("==> " + e.Message);
                // Progress is reset to 0 and broadcast, so listeners see the failed attempt.
                _progress = 0;
                SendProgressEvent();

                return false;
            }
        }

        void SendProgressEvent()
        {
            Hot2EventCenter.BroadCast<string, float>(Progress_Event, key, progress);
        }
    }
}
