// Replacement for the frame8 image downloader plug-in: fetches images through WWW, a few at a time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace frame8.ScrollRectItemsAdapter.Util
{
    public class SimpleImageDownloader : MonoBehaviour
    {
        public const int MaxConcurrent = 3;

        static SimpleImageDownloader instance;

        Queue<Request> queue = new Queue<Request>();
        int running;

        // Made on first use on a hidden object kept across scenes; made again once that was destroyed.
        public static SimpleImageDownloader Instance
        {
            get
            {
                if (instance == null)
                {
                    GameObject go = new GameObject("SimpleImageDownloader");
                    go.hideFlags = HideFlags.HideAndDontSave;
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<SimpleImageDownloader>();
                }
                return instance;
            }
        }

        public void Enqueue(Request request)
        {
            queue.Enqueue(request);
            StartNext();
        }

        void StartNext()
        {
            while (running < MaxConcurrent && queue.Count > 0)
            {
                running++;
                StartCoroutine(Download(queue.Dequeue()));
            }
        }

        IEnumerator Download(Request request)
        {
            WWW www = new WWW(request.url);
            yield return www;
            running--;
            StartNext();
            if (string.IsNullOrEmpty(www.error))
            {
                if (request.onDone != null)
                {
                    request.onDone(new Result(www));
                }
            }
            else if (request.onError != null)
            {
                request.onError();
            }
        }

        public class Request
        {
            public string url;
            public Action<Result> onDone;
            public Action onError;
        }

        public class Result
        {
            WWW www;

            public Result(WWW www)
            {
                this.www = www;
            }

            public void WriteAllBytes(string path)
            {
                File.WriteAllBytes(path, www.bytes);
            }

            public void LoadTextureInto(Texture2D texture)
            {
                www.LoadImageIntoTexture(texture);
            }

            public Texture2D CreateTextureFromReceivedData()
            {
                return www.texture;
            }
        }
    }
}
