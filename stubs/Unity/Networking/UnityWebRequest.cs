// Stand-in for Unity (UnityWebRequest for local audio files): SendWebRequest reads the file at once (a path or a
// file:// URI) into an undecoded AudioClip; a missing file sets error and leaves audioClip null.
using System;
using System.IO;

namespace UnityEngine.Networking
{
    public class UnityWebRequest
    {
        public UnityWebRequest(string url, DownloadHandler downloadHandler)
        {
            this.url = url;
            this.downloadHandler = downloadHandler;
        }

        public string url { get; set; }

        public DownloadHandler downloadHandler { get; set; }

        public string error { get; private set; }

        public static string EscapeURL(string s)
        {
            return Uri.EscapeDataString(s);
        }

        public static string UnEscapeURL(string s)
        {
            return Uri.UnescapeDataString(s.Replace('+', ' '));
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            string path = url.StartsWith("file:", StringComparison.OrdinalIgnoreCase) ? new Uri(url).LocalPath : url;
            if (File.Exists(path))
                downloadHandler.Receive(Path.GetFileNameWithoutExtension(path), File.ReadAllBytes(path));
            else
                error = "Cannot read file: " + path;
            downloadHandler.isDone = true;
            return new UnityWebRequestAsyncOperation(this);
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequestAsyncOperation(UnityWebRequest webRequest)
        {
            this.webRequest = webRequest;
            done = true;
        }

        public UnityWebRequest webRequest { get; }
    }

    public static class UnityWebRequestMultimedia
    {
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType)
        {
            return new UnityWebRequest(uri, new DownloadHandlerAudioClip(uri, audioType));
        }
    }

    public class DownloadHandler
    {
        public bool isDone { get; internal set; }

        internal virtual void Receive(string name, byte[] bytes)
        {
        }
    }

    public sealed class DownloadHandlerAudioClip : DownloadHandler
    {
        public DownloadHandlerAudioClip(string url, AudioType audioType)
        {
        }

        public bool streamAudio { get; set; }

        public AudioClip audioClip { get; private set; }

        public static AudioClip GetContent(UnityWebRequest www)
        {
            return ((DownloadHandlerAudioClip)www.downloadHandler).audioClip;
        }

        internal override void Receive(string name, byte[] bytes)
        {
            audioClip = new AudioClip(name) { data = bytes };
        }
    }
}
