// Stand-in for the online leaderboard service and the build-number file: a small HTTP server on 127.0.0.1, written from the game's calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;

/// <summary>
/// Answers the game's four requests (see GlobalHighscoreManager and GameManager):
///   GET /PRIVATE/add/NAMES/SCORE/MONKEY_UID/HAT_UID/VERSION  stores an entry on that code's board
///   GET /PUBLIC/pipe                                         the board, one "names|score|monkeyUID|hatUID|version" line per entry, best first
///   GET /.../build-no.txt                                    the version given on the command line
/// Usage: --port N --version X.Y.Z.W --board PUBLIC=PRIVATE [--board ...]. Boards live in memory.
/// </summary>
public static class Program
{
    private class Entry
    {
        public string names;
        public int score;
        public string monkeyUID;
        public string hatUID;
        public string version;
    }

    public static void Main(string[] args)
    {
        int port = 8080;
        string version = "0.0.0.0";
        var publicToPrivate = new Dictionary<string, string>();
        var boards = new Dictionary<string, List<Entry>>(); // by private code

        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            switch (args[i])
            {
                case "--port":
                    port = int.Parse(args[i + 1]);
                    break;
                case "--version":
                    version = args[i + 1];
                    break;
                case "--board":
                    string[] codes = args[i + 1].Split('=');
                    publicToPrivate[codes[0]] = codes[1];
                    boards[codes[1]] = new List<Entry>();
                    break;
                default:
                    throw new ArgumentException("Unknown option " + args[i]);
            }
        }

        var listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        Console.WriteLine("Highscore server listening on http://127.0.0.1:" + port + "/");

        while (true)
        {
            HttpListenerContext context = listener.GetContext();
            string[] parts = context.Request.RawUrl.Split('?')[0].Trim('/').Split('/');
            int status = 200;
            string body = "";

            if (parts[parts.Length - 1] == "build-no.txt")
            {
                body = version;
            }
            else if (parts.Length == 7 && parts[1] == "add" && boards.ContainsKey(parts[0]))
            {
                // One row per team: a second upload of the same names only replaces it with a higher score,
                // as the game keeps only the better of a team's old and new entries.
                List<Entry> board = boards[parts[0]];
                var entry = new Entry
                {
                    names = WebUtility.UrlDecode(parts[2]),
                    score = int.Parse(parts[3]),
                    monkeyUID = parts[4],
                    hatUID = parts[5],
                    version = WebUtility.UrlDecode(parts[6])
                };
                Entry old = board.FirstOrDefault(e => e.names == entry.names);
                if (old == null)
                    board.Add(entry);
                else if (entry.score > old.score)
                    board[board.IndexOf(old)] = entry;
                body = "OK";
            }
            else if (parts.Length == 2 && parts[1] == "pipe" && publicToPrivate.ContainsKey(parts[0]))
            {
                body = string.Concat(boards[publicToPrivate[parts[0]]].OrderByDescending(e => e.score)
                    .Select(e => e.names + "|" + e.score + "|" + e.monkeyUID + "|" + e.hatUID + "|" + e.version + "\n"));
            }
            else
            {
                status = 404;
                body = "Not found";
            }

            byte[] bytes = Encoding.UTF8.GetBytes(body);
            context.Response.StatusCode = status;
            context.Response.ContentType = "text/plain; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }
}
