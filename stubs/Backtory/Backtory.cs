// Stand-in for the Backtory game backend client (Backtory.Core.Public): plain working form over BacktoryServer; not the vendor's code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Backtory.Core.Public
{
    public interface IBacktoryResponse
    {
        bool Successful { get; }
        int Code { get; }
        string Message { get; }
    }

    public interface IBacktoryResponse<T> : IBacktoryResponse
    {
        T Body { get; }
    }

    internal class BacktoryResponse<T> : IBacktoryResponse<T>
    {
        public bool Successful { get; set; }
        public int Code { get; set; }
        public string Message { get; set; }
        public T Body { get; set; }

        public static BacktoryResponse<T> Ok(T body) { return new BacktoryResponse<T> { Successful = true, Code = 200, Message = "OK", Body = body }; }
        public static BacktoryResponse<T> Fail(int code, string message) { return new BacktoryResponse<T> { Successful = false, Code = code, Message = message }; }
    }

    public class BacktoryUser
    {
        public static BacktoryUser CurrentUser { get; internal set; }

        public string UserId { get; internal set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string PhoneNumber { get; set; }

        public class GuestCompletionParam
        {
            public string FirstName { get; set; }
            public string LastName { get; set; }
            public string Email { get; set; }
            public string NewUsername { get; set; }
            public string NewPassword { get; set; }
        }

        public void RegisterInBackground(Action<IBacktoryResponse<BacktoryUser>> callback)
        {
            IBacktoryResponse<BacktoryUser> r;
            if (string.IsNullOrEmpty(Username) || string.IsNullOrEmpty(Password))
                r = BacktoryResponse<BacktoryUser>.Fail(400, "username and password are required");
            else if (BacktoryServer.FindUser(Username) != null)
                r = BacktoryResponse<BacktoryUser>.Fail(409, "username already exists");
            else
            {
                var a = BacktoryServer.CreateAccount(Username, Password, false);
                a.FirstName = FirstName; a.LastName = LastName; a.Email = Email; a.PhoneNumber = PhoneNumber;
                r = BacktoryResponse<BacktoryUser>.Ok(a.ToUser());
            }
            BacktoryServer.Post(() => callback(r));
        }

        public static void LoginInBackground(string username, string password, Action<IBacktoryResponse> callback)
        {
            var a = BacktoryServer.FindUser(username);
            IBacktoryResponse r;
            if (a == null || a.Password != password)
                r = BacktoryResponse<object>.Fail(401, "wrong username or password");
            else
            {
                CurrentUser = a.ToUser();
                r = BacktoryResponse<object>.Ok(null);
            }
            BacktoryServer.Post(() => callback(r));
        }

        public static void LoginAsGuestInBackground(Action<IBacktoryResponse> callback)
        {
            var a = BacktoryServer.CreateGuest();
            CurrentUser = a.ToUser();
            IBacktoryResponse r = BacktoryResponse<object>.Ok(null);
            BacktoryServer.Post(() => callback(r));
        }

        public static void ForgotPasswordInBackground(string username, Action<IBacktoryResponse> callback)
        {
            // Only checks that the username exists before answering, so no recovery message is
            // sent in this stub, whereas the Backtory service sends the user a way to reset the
            // password.
            IBacktoryResponse r = BacktoryServer.FindUser(username) == null
                ? BacktoryResponse<object>.Fail(404, "user not found")
                : BacktoryResponse<object>.Ok(null);
            BacktoryServer.Post(() => callback(r));
        }

        public static void LogoutInBackground()
        {
            CurrentUser = null;
        }

        public void CompleteRegistrationInBackgrond(GuestCompletionParam param, Action<IBacktoryResponse<BacktoryUser>> callback)
        {
            var a = BacktoryServer.FindUser(Username);
            IBacktoryResponse<BacktoryUser> r;
            if (a == null || !a.IsGuest)
                r = BacktoryResponse<BacktoryUser>.Fail(400, "not a guest user");
            else if (string.IsNullOrEmpty(param.NewUsername) || string.IsNullOrEmpty(param.NewPassword))
                r = BacktoryResponse<BacktoryUser>.Fail(400, "username and password are required");
            else if (BacktoryServer.FindUser(param.NewUsername) != null)
                r = BacktoryResponse<BacktoryUser>.Fail(409, "username already exists");
            else
            {
                BacktoryServer.Rename(a, param.NewUsername);
                a.Password = param.NewPassword;
                a.FirstName = param.FirstName; a.LastName = param.LastName; a.Email = param.Email;
                a.IsGuest = false;
                if (CurrentUser != null && CurrentUser.UserId == a.UserId)
                    CurrentUser = a.ToUser();
                r = BacktoryResponse<BacktoryUser>.Ok(a.ToUser());
            }
            BacktoryServer.Post(() => callback(r));
        }
    }

    public class BacktoryGameEvent
    {
        public class FieldValue
        {
            public FieldValue(string name, int value) { Name = name; Value = value; }
            public string Name { get; set; }
            public int Value { get; set; }
        }

        public string Name { get; set; }
        public List<FieldValue> FieldsAndValues { get; set; }

        public void SendInBackground(Action<IBacktoryResponse> callback)
        {
            IBacktoryResponse r;
            if (BacktoryUser.CurrentUser == null)
                r = BacktoryResponse<object>.Fail(401, "not logged in");
            else if (string.IsNullOrEmpty(Name))
                r = BacktoryResponse<object>.Fail(400, "event name is required");
            else
            {
                BacktoryServer.ApplyEvent(BacktoryUser.CurrentUser.UserId, Name, FieldsAndValues ?? new List<FieldValue>());
                r = BacktoryResponse<object>.Ok(null);
            }
            BacktoryServer.Post(() => callback(r));
        }
    }

    public class BacktoryLeaderBoard
    {
        public class UserBriefProfile
        {
            public string UserName { get; set; }
        }

        public class UserProfile
        {
            public UserBriefProfile UserBriefProfile { get; set; }
            public List<int> Scores { get; set; }
        }

        public class LeaderBoardResponse
        {
            public List<UserProfile> UsersProfile { get; set; }
        }

        public class LeaderBoardRank
        {
            public int Rank { get; set; }
            public List<int> Scores { get; set; }
        }

        readonly string id;

        public BacktoryLeaderBoard(string leaderBoardId) { id = leaderBoardId; }

        public void GetTopPlayersInBackground(int count, Action<IBacktoryResponse<LeaderBoardResponse>> callback)
        {
            IBacktoryResponse<LeaderBoardResponse> r;
            if (string.IsNullOrEmpty(id))
                r = BacktoryResponse<LeaderBoardResponse>.Fail(404, "leaderboard not found");
            else
                r = BacktoryResponse<LeaderBoardResponse>.Ok(Rows(BacktoryServer.Ranking(id).Take(Math.Max(0, count))));
            BacktoryServer.Post(() => callback(r));
        }

        public void GetPlayerRankInBackground(Action<IBacktoryResponse<LeaderBoardRank>> callback)
        {
            IBacktoryResponse<LeaderBoardRank> r;
            int index = MyIndex(out int code);
            if (index < 0)
                r = BacktoryResponse<LeaderBoardRank>.Fail(code, "no rank");
            else
                r = BacktoryResponse<LeaderBoardRank>.Ok(new LeaderBoardRank { Rank = index + 1, Scores = new List<int>(BacktoryServer.Ranking(id)[index].Scores) });
            BacktoryServer.Post(() => callback(r));
        }

        public void GetPlayersAroundMeInBackground(int count, Action<IBacktoryResponse<LeaderBoardResponse>> callback)
        {
            IBacktoryResponse<LeaderBoardResponse> r;
            int index = MyIndex(out int code);
            if (index < 0)
                r = BacktoryResponse<LeaderBoardResponse>.Fail(code, "no rank");
            else
            {
                // count neighbours, half above the user and the rest below: for 2, [0] above, [1] the user, [2] below.
                int from = Math.Max(0, index - count / 2);
                r = BacktoryResponse<LeaderBoardResponse>.Ok(Rows(BacktoryServer.Ranking(id).Skip(from).Take(index + count - count / 2 + 1 - from)));
            }
            BacktoryServer.Post(() => callback(r));
        }

        // Index of the current user on the board, or -1 with 404 (no board id), 401 (not logged in) or 417 (no score).
        int MyIndex(out int code)
        {
            code = 0;
            if (string.IsNullOrEmpty(id)) { code = 404; return -1; }
            if (BacktoryUser.CurrentUser == null) { code = 401; return -1; }
            int index = BacktoryServer.Ranking(id).FindIndex(e => e.UserId == BacktoryUser.CurrentUser.UserId);
            if (index < 0) code = 417;
            return index;
        }

        static LeaderBoardResponse Rows(IEnumerable<BacktoryServer.BoardEntry> entries)
        {
            return new LeaderBoardResponse
            {
                UsersProfile = entries.Select(e => new UserProfile
                {
                    UserBriefProfile = new UserBriefProfile { UserName = BacktoryServer.UsernameOf(e.UserId) },
                    Scores = new List<int>(e.Scores)
                }).ToList()
            };
        }
    }

    public class BacktoryObject
    {
        internal readonly string ClassName;
        internal readonly Dictionary<string, object> Fields = new Dictionary<string, object>();

        public BacktoryObject(string className) { ClassName = className; }

        // Missing fields read as null. The id given on the first save reads as this["_id"].
        public object this[string key]
        {
            get { return Fields.TryGetValue(key, out object v) ? v : null; }
            set { Fields[key] = value; }
        }

        public void SaveInBackground(Action<IBacktoryResponse<BacktoryObject>> callback)
        {
            BacktoryServer.SaveObject(this);
            IBacktoryResponse<BacktoryObject> r = BacktoryResponse<BacktoryObject>.Ok(this);
            BacktoryServer.Post(() => callback(r));
        }
    }

    public class BacktoryQuery
    {
        readonly string className;

        public BacktoryQuery(string className) { this.className = className; }

        public void GetInBackground(string objectId, Action<IBacktoryResponse<BacktoryObject>> callback)
        {
            var fields = BacktoryServer.GetObject(className, objectId);
            IBacktoryResponse<BacktoryObject> r;
            if (fields == null)
                r = BacktoryResponse<BacktoryObject>.Fail(404, "object not found");
            else
            {
                var o = new BacktoryObject(className);
                foreach (var kv in fields) o.Fields[kv.Key] = kv.Value;
                r = BacktoryResponse<BacktoryObject>.Ok(o);
            }
            BacktoryServer.Post(() => callback(r));
        }
    }

    public class BacktoryFile
    {
        readonly string localPath;

        public BacktoryFile(string localPath) { this.localPath = localPath; }

        // Stores the local file's bytes under uploadPath + file name; answers that address.
        public void UploadInBackground(string uploadPath, bool replacing, Action<IBacktoryResponse<string>> callback)
        {
            IBacktoryResponse<string> r;
            if (string.IsNullOrEmpty(localPath) || !File.Exists(localPath))
                r = BacktoryResponse<string>.Fail(404, "file not found: " + localPath);
            else
            {
                string address = "/" + ((uploadPath ?? "").Trim('/') + "/" + Path.GetFileName(localPath)).TrimStart('/');
                if (!replacing && BacktoryServer.GetFile(address) != null)
                    r = BacktoryResponse<string>.Fail(409, "file already exists: " + address);
                else
                {
                    BacktoryServer.PutFile(address, File.ReadAllBytes(localPath));
                    r = BacktoryResponse<string>.Ok(address);
                }
            }
            BacktoryServer.Post(() => callback(r));
        }
    }

    public class BacktoryConnectionStatusListener
    {
        public Action OnOpen { get; set; }
        public Action OnClose { get; set; }
        public Action<string> OnError { get; set; }
    }

    public static class BacktoryClient
    {
        public static void StartRealtimeService(BacktoryConnectionStatusListener listener)
        {
            // No connection is opened in this stub: OnOpen is called on the next frame if a user
            // is logged in, and OnError otherwise, whereas the Backtory client connects over the
            // network to its realtime server.
            bool loggedIn = BacktoryUser.CurrentUser != null;
            BacktoryServer.Post(() =>
            {
                if (loggedIn) listener.OnOpen?.Invoke();
                else listener.OnError?.Invoke("not logged in");
            });
        }
    }

    public class BacktoryMatchParticipant
    {
        public string UserId { get; set; }
        public string MetaData { get; set; }
        public override string ToString() { return UserId; }
    }

    public class BacktoryMatch
    {
        public string MatchId { get; set; }
        public string Address { get; set; }
        public List<BacktoryMatchParticipant> MatchParticipants { get; set; }
    }

    public class BacktoryMatchMaking
    {
        public string MatchName { get; private set; }
        public int Skill { get; private set; }
        public Action<BacktoryMatch> OnMatchFound { get; set; }
        public Action<List<BacktoryMatchParticipant>> OnMatchmakingUpdate { get; set; }
        public Action<string> OnMatchNotFound { get; set; }

        public BacktoryMatchMaking(string matchName, int skill) { MatchName = matchName; Skill = skill; }

        // Waits in the match name's queue; the answer to the request itself comes first, then found / not found.
        public void Request(string metaData, Action<IBacktoryResponse> callback)
        {
            IBacktoryResponse r;
            if (BacktoryUser.CurrentUser == null)
                r = BacktoryResponse<object>.Fail(401, "not logged in");
            else
                r = BacktoryResponse<object>.Ok(null);
            BacktoryServer.Post(() => callback(r));
            if (r.Successful)
                BacktoryServer.RequestMatch(MatchName, BacktoryUser.CurrentUser.UserId, metaData, this, null);
        }
    }

    public class GameEventMessage
    {
        public string Message { get; set; }
        public Dictionary<string, string> Data { get; set; }
    }

    public class PlayerJoinedMessage
    {
        public string JoinedUserId { get; set; }
        public string JoinedUsername { get; set; }
        public List<string> AllJoinedUserIds { get; set; }
    }

    public class PlayerLeftMessage
    {
        public string UserId { get; set; }
        public string Username { get; set; }
    }

    public class BacktoryRealtimeGame
    {
        internal readonly BacktoryMatch Match;
        internal BacktoryConnectionStatusListener Listener;

        public Action<GameEventMessage> OnGameEvent { get; set; }
        public Action OnGameStarted { get; set; }
        public Action<PlayerJoinedMessage> OnPlayerJoined { get; set; }
        public Action<PlayerLeftMessage> OnPlayerLeft { get; set; }
        public Action<string> OnDirectMessage { get; set; }
        public Action<string> OnError { get; set; }
        public Action<string> OnGameEnded { get; set; }
        public Action<string> OnGameStartedWebhook { get; set; }
        public Action<string> OnPlayerJoinedWebhook { get; set; }
        public Action<string> OnPublicMessage { get; set; }
        public Action<string> OnServerMessage { get; set; }

        public BacktoryRealtimeGame(BacktoryMatch match) { Match = match; }

        public void Join(BacktoryConnectionStatusListener listener)
        {
            Listener = listener;
            var user = BacktoryUser.CurrentUser;
            if (user == null || Match == null || !BacktoryServer.JoinGame(Match.MatchId, user.UserId, user.Username, this, null))
                BacktoryServer.Post(() => listener.OnError?.Invoke("cannot join the match"));
        }

        public void SendGameEvent(string name, Dictionary<string, string> data)
        {
            BacktoryServer.SendGameEvent(Match.MatchId, this, null, name, data);
        }

        public void Leave()
        {
            BacktoryServer.LeaveGame(Match.MatchId, this, null);
        }
    }
}

// Imported by eshghoolaneh.cs; nothing in it is called.
namespace Backtory.Core.Unity
{
    internal static class NamespacePlaceholder { }
}
