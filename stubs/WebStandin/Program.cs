// Stand-in for the game's HTTP services (account and leaderboard API, SMS code service, connectivity check, file storage): a small HttpListener program on 127.0.0.1; not the vendor's code.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Web;

namespace WebStandin
{
    // One account: made by gamertag sign-up (api.cs) or by mobile number (LeaderManager).
    class User
    {
        public string Id;
        public string Gamertag;
        public string Password;
        public string Mobile;
        public string Invitation;

        public string Name { get { return Gamertag ?? Mobile; } }
    }

    static class Program
    {
        // A 4x4 PNG, served as /files/profile.png unless the store holds another one.
        const string ProfilePng = "iVBORw0KGgoAAAANSUhEUgAAAAQAAAAECAIAAAAmkwkpAAAAEElEQVR4nGNwaDgARwzEcQBoUhgBbi01fQAAAABJRU5ErkJggg==";

        static int port = 5080;
        static int nextUserId = 1001;
        static int nextSmsId = 2000;
        static readonly Random random = new Random();
        static readonly List<User> users = new List<User>();
        static readonly Dictionary<string, User> tokens = new Dictionary<string, User>();
        // Board id -> user id -> score. A later submit replaces the earlier one.
        static readonly Dictionary<string, Dictionary<string, long>> boards = new Dictionary<string, Dictionary<string, long>>();
        // Mobile number -> last code sent to it (OTP login and SMS code service share it).
        static readonly Dictionary<string, string> codes = new Dictionary<string, string>();
        // File store: name -> bytes. GET of any path whose last segment is a stored name serves it.
        static readonly Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();

        static void Main(string[] args)
        {
            if (args.Length > 0)
                port = int.Parse(args[0]);
            if (args.Length > 1 && Directory.Exists(args[1]))
            {
                foreach (string f in Directory.GetFiles(args[1]))
                    files[Path.GetFileName(f)] = File.ReadAllBytes(f);
            }
            if (!files.ContainsKey("profile.png"))
                files["profile.png"] = Convert.FromBase64String(ProfilePng);

            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Console.WriteLine("listening on http://127.0.0.1:" + port + "/");

            // One request at a time, so the in-memory state needs no locks.
            while (true)
            {
                HttpListenerContext c = listener.GetContext();
                try
                {
                    Handle(c);
                }
                catch (Exception e)
                {
                    Console.WriteLine("error: " + e.Message);
                    try { Send(c, 500, Encoding.UTF8.GetBytes(e.Message), "text/plain"); } catch (Exception) { }
                }
            }
        }

        static void Handle(HttpListenerContext c)
        {
            string method = c.Request.HttpMethod;
            string path = c.Request.Url.AbsolutePath;
            Console.WriteLine(method + " " + c.Request.Url.PathAndQuery);

            if (method == "POST")
            {
                NameValueCollection f = ReadForm(c.Request);
                switch (path)
                {
                    case "/api/v1/account/register/gamertag": RegisterGamertag(c, f); return;
                    case "/api/v1/leaderboard/score/submit": SubmitByToken(c, f); return;
                    case "/api/v1/leaderboard/score/list": ListByToken(c, f); return;
                    case "/api/v1/account/otp/game/login": OtpLogin(c, f); return;
                    case "/api/v1/account/otp/game/verify": OtpVerify(c, f); return;
                    case "/api/account/registeruser": RegisterUser(c, f); return;
                    case "/api/leaderboard/v1/game/score/submit": SubmitByUser(c, f); return;
                    case "/api/leaderboard/v1/game/score/get/top": GetTop(c, f); return;
                    case "/AutoSendCode.ashx": SmsSend(c, f); return;
                    case "/CheckSendCode.ashx": SmsCheck(c, f); return;
                }
            }

            string name = Uri.UnescapeDataString(path.Substring(path.LastIndexOf('/') + 1));

            // Host side: PUT /files/<name> stores the body, DELETE /files/<name> removes it.
            if (path.StartsWith("/files/") && method == "PUT")
            {
                using (var ms = new MemoryStream())
                {
                    c.Request.InputStream.CopyTo(ms);
                    files[name] = ms.ToArray();
                }
                Send(c, 200, Encoding.UTF8.GetBytes("stored"), "text/plain");
                return;
            }
            if (path.StartsWith("/files/") && method == "DELETE")
            {
                bool had = files.Remove(name);
                Send(c, had ? 200 : 404, Encoding.UTF8.GetBytes(had ? "deleted" : "not found"), "text/plain");
                return;
            }

            if (method == "GET")
            {
                // Host side: GET /sms/<mobile> gives the last code sent to that number.
                if (path.StartsWith("/sms/"))
                {
                    if (codes.TryGetValue(name, out string code))
                        Send(c, 200, Encoding.UTF8.GetBytes(code), "text/plain");
                    else
                        Send(c, 404, Encoding.UTF8.GetBytes("no code"), "text/plain");
                    return;
                }
                // The connection check page.
                if (path == "/")
                {
                    Send(c, 200, Encoding.UTF8.GetBytes("ok"), "text/plain");
                    return;
                }
                if (files.TryGetValue(name, out byte[] data))
                {
                    Send(c, 200, data, name.EndsWith(".png") ? "image/png" : "application/octet-stream");
                    return;
                }
            }
            Send(c, 404, Encoding.UTF8.GetBytes("not found"), "text/plain");
        }

        // ---- api.cs: gamertag account, Bearer token, score list ----

        static void RegisterGamertag(HttpListenerContext c, NameValueCollection f)
        {
            string tag = f["Gamertag"] ?? "";
            string pass = f["Password"] ?? "";
            if (tag.Length == 0)
            { Json(c, 200, new { code = -1, message = "gamertag is empty" }); return; }
            if (users.Any(u => u.Gamertag == tag))
            { Json(c, 200, new { code = 2, message = "gamertag is taken" }); return; }
            if (pass.Length < 6)
            { Json(c, 200, new { code = -16, message = "password must be at least 6 letters" }); return; }

            var user = NewUser();
            user.Gamertag = tag;
            user.Password = pass;
            string token = Guid.NewGuid().ToString("N");
            tokens[token] = user;
            Json(c, 200, new { code = 1, message = "registered", data = new { token = token } });
        }

        static User TokenUser(HttpListenerContext c)
        {
            string auth = c.Request.Headers["Authorization"] ?? "";
            if (!auth.StartsWith("Bearer "))
                return null;
            tokens.TryGetValue(auth.Substring(7), out User user);
            return user;
        }

        static void SubmitByToken(HttpListenerContext c, NameValueCollection f)
        {
            User user = TokenUser(c);
            if (user == null)
            { Json(c, 401, new { code = -3, message = "invalid token" }); return; }
            Submit(c, user, f);
        }

        static void ListByToken(HttpListenerContext c, NameValueCollection f)
        {
            User user = TokenUser(c);
            if (user == null)
            { Json(c, 401, new { code = -3, message = "invalid token" }); return; }
            int start = int.TryParse(f["StartRank"], out int s) ? s : 0;
            int stop = int.TryParse(f["StopRank"], out int e) ? e : start + 9;
            List<KeyValuePair<string, long>> ranked = Ranked(f["LeaderboardId"]);
            // Scores go out as decimal text ("1500.0"): the app drops the last two characters.
            var rows = ranked.Skip(start).Take(Math.Max(0, stop - start + 1))
                .Select(r => new { username = FindUser(r.Key).Name, score = r.Value.ToString("0.0", CultureInfo.InvariantCulture) })
                .ToList();
            Json(c, 200, new { code = 1, message = "ok", data = new { leaderboard = rows, me = RankOf(ranked, user.Id) } });
        }

        // ---- LeaderManager: mobile number accounts, OTP code, user-id scores ----

        static void OtpLogin(HttpListenerContext c, NameValueCollection f)
        {
            string mobile = f["MobileNumber"] ?? "";
            if (!ValidMobile(mobile))
            { Json(c, 400, new { code = -1, message = "invalid mobile number" }); return; }
            User user = users.FirstOrDefault(u => u.Mobile == mobile) ?? NewMobileUser(mobile);
            codes[mobile] = NewCode();
            Json(c, 200, new { code = 1, message = "code sent", user = UserJson(user) });
        }

        static void OtpVerify(HttpListenerContext c, NameValueCollection f)
        {
            string mobile = f["MobileNumber"] ?? "";
            User user = users.FirstOrDefault(u => u.Mobile == mobile);
            if (user == null)
            { Json(c, 200, new { code = -26, message = "user is not registered" }); return; }
            if (!codes.TryGetValue(mobile, out string code) || code != f["VerificationCode"])
            { Json(c, 200, new { code = -48, message = "wrong code" }); return; }
            codes.Remove(mobile);
            Json(c, 200, new { code = 1, message = "verified", user = UserJson(user) });
        }

        static void RegisterUser(HttpListenerContext c, NameValueCollection f)
        {
            string mobile = f["MobileNumber"] ?? "";
            if (!ValidMobile(mobile))
            { Json(c, 400, new { code = -1, message = "invalid mobile number" }); return; }
            User user = users.FirstOrDefault(u => u.Mobile == mobile);
            int code = user == null ? 1 : 2;
            if (user == null)
                user = NewMobileUser(mobile);
            Json(c, 200, new { code = code, message = code == 1 ? "registered" : "already registered", user = UserJson(user) });
        }

        static void SubmitByUser(HttpListenerContext c, NameValueCollection f)
        {
            User user = FindUser(f["UserId"] ?? "");
            if (user == null)
            { Json(c, 400, new { code = -26, message = "user not found" }); return; }
            Submit(c, user, f);
        }

        static void GetTop(HttpListenerContext c, NameValueCollection f)
        {
            int count = int.TryParse(f["Count"], out int n) ? n : 10;
            List<KeyValuePair<string, long>> ranked = Ranked(f["LeaderboardId"]);
            string image = "http://127.0.0.1:" + port + "/files/profile.png";
            var rows = ranked.Take(Math.Max(0, count)).Select(r =>
            {
                User u = FindUser(r.Key);
                return new { userName = u.Name, score = r.Value, gamerTag = u.Gamertag ?? "", profileImage = image };
            }).ToList();
            string me = f["UserId"] ?? "";
            int rank = RankOf(ranked, me);
            long myScore = rank > 0 ? ranked[rank - 1].Value : 0;
            Json(c, 200, new { code = 1, message = "ok", data = new { scores = rows, myPlace = new { rank = new { rank = rank }, score = myScore } } });
        }

        // ---- SMS code service (plain text answers) ----

        static void SmsSend(HttpListenerContext c, NameValueCollection f)
        {
            string mobile = f["Mobile"] ?? "";
            if (!ValidMobile(mobile))
            { Send(c, 400, Encoding.UTF8.GetBytes("invalid mobile"), "text/plain"); return; }
            codes[mobile] = NewCode();
            // A number of 2000 or more is the id of the sent message.
            Send(c, 200, Encoding.UTF8.GetBytes((nextSmsId++).ToString()), "text/plain");
        }

        static void SmsCheck(HttpListenerContext c, NameValueCollection f)
        {
            string mobile = f["Mobile"] ?? "";
            bool ok = codes.TryGetValue(mobile, out string code) && code == f["Code"];
            if (ok)
                codes.Remove(mobile);
            Send(c, 200, Encoding.UTF8.GetBytes(ok ? "true" : "false"), "text/plain");
        }

        // ---- shared parts ----

        static void Submit(HttpListenerContext c, User user, NameValueCollection f)
        {
            string board = f["LeaderboardId"] ?? "";
            if (board.Length == 0 || !long.TryParse(f["Score"], out long score))
            { Json(c, 400, new { code = -1, message = "LeaderboardId and Score are needed" }); return; }
            if (!boards.ContainsKey(board))
                boards[board] = new Dictionary<string, long>();
            boards[board][user.Id] = score;
            Json(c, 200, new { code = 1, message = "score submitted" });
        }

        // Highest score first; equal scores keep the order users were made in.
        static List<KeyValuePair<string, long>> Ranked(string board)
        {
            if (board == null || !boards.TryGetValue(board, out Dictionary<string, long> scores))
                return new List<KeyValuePair<string, long>>();
            return scores.OrderByDescending(p => p.Value).ThenBy(p => int.Parse(p.Key)).ToList();
        }

        // 1-based rank, 0 when the user has no score on the board.
        static int RankOf(List<KeyValuePair<string, long>> ranked, string userId)
        {
            return ranked.FindIndex(p => p.Key == userId) + 1;
        }

        static User NewUser()
        {
            var user = new User { Id = (nextUserId++).ToString() };
            user.Invitation = "INV" + user.Id;
            users.Add(user);
            return user;
        }

        static User NewMobileUser(string mobile)
        {
            User user = NewUser();
            user.Mobile = mobile;
            return user;
        }

        static User FindUser(string id)
        {
            return users.FirstOrDefault(u => u.Id == id);
        }

        static object UserJson(User user)
        {
            return new { userId = user.Id, userInvitationCode = user.Invitation };
        }

        static bool ValidMobile(string mobile)
        {
            return mobile.Length == 11 && mobile.All(char.IsDigit);
        }

        static string NewCode()
        {
            return random.Next(1000, 10000).ToString();
        }

        static NameValueCollection ReadForm(HttpListenerRequest request)
        {
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                return HttpUtility.ParseQueryString(reader.ReadToEnd());
        }

        static void Json(HttpListenerContext c, int status, object value)
        {
            Send(c, status, JsonSerializer.SerializeToUtf8Bytes(value), "application/json");
        }

        static void Send(HttpListenerContext c, int status, byte[] body, string type)
        {
            c.Response.StatusCode = status;
            c.Response.ContentType = type;
            c.Response.ContentLength64 = body.Length;
            c.Response.OutputStream.Write(body, 0, body.Length);
            c.Response.OutputStream.Close();
        }
    }
}
