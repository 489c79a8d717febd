// Stand-in for Unity (UnityWebRequest for local audio files): SendWebRequest reads the file at once (a path or a
// file:// URI) into an undecoded AudioClip; a missing file leaves audioClip null.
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

        public string url { get; }

        public DownloadHandler downloadHandler { get; }

        /// <summary>
        /// Uri.EscapeDataString writes a space as %20, where Unity's EscapeURL writes '+';
        /// UnEscapeURL below accepts both forms.
        /// </summary>
        public static string EscapeURL(string s)
        {
            return Uri.EscapeDataString(s);
        }

        public static string UnEscapeURL(string s)
        {
            return Uri.UnescapeDataString(s.Replace('+', ' '));
        }

        public AsyncOperation SendWebRequest()
        {
            string path = url.StartsWith("file:", StringComparison.OrdinalIgnoreCase) ? new Uri(url).LocalPath : url;
            if (File.Exists(path))
                downloadHandler.Receive(Path.GetFileNameWithoutExtension(path), File.ReadAllBytes(path));
            downloadHandler.isDone = true;
            return new AsyncOperation { done = true };
        }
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
