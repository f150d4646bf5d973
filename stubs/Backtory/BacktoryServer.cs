// Server side of the Backtory stand-in: NOT a Backtory API. Holds the backend's state in process; tests and the example seed data and drive a second participant through it.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Backtory.Core.Public
{
    public static class BacktoryServer
    {
        public class Account
        {
            public string UserId { get; internal set; }
            public string Username { get; internal set; }
            public string Password { get; internal set; }
            public bool IsGuest { get; internal set; }
            public string FirstName { get; internal set; }
            public string LastName { get; internal set; }
            public string Email { get; internal set; }
            public string PhoneNumber { get; internal set; }

            internal BacktoryUser ToUser()
            {
                return new BacktoryUser { UserId = UserId, Username = Username, Password = Password, FirstName = FirstName, LastName = LastName, Email = Email, PhoneNumber = PhoneNumber };
            }
        }

        public class BoardEntry
        {
            public string UserId { get; internal set; }
            public List<int> Scores { get; internal set; }
        }

        // A second participant of an online match, driven by the test (or a run) instead of the app.
        public class Rival
        {
            public string MatchName { get; internal set; }
            public string UserName { get; internal set; }
            public string UserId { get; internal set; }
            public BacktoryMatch Match { get; internal set; }
            public bool GameStarted { get; internal set; }
            public List<GameEventMessage> Received { get; } = new List<GameEventMessage>();
            public List<string> PlayersLeft { get; } = new List<string>();
            public Action<GameEventMessage> OnEvent { get; set; }

            public void Send(string name, Dictionary<string, string> data) { if (Match != null) SendGameEvent(Match.MatchId, null, this, name, data); }

            public void Leave()
            {
                waiting.RemoveAll(w => w.Rival == this);
                if (Match != null) LeaveGame(Match.MatchId, null, this);
            }
        }

        class BoardDef { public string EventName; public string Field; }
        class Waiter { public string MatchName; public BacktoryMatchParticipant Participant; public BacktoryMatchMaking Client; public Rival Rival; }
        class Seat { public string UserId; public string Username; public BacktoryRealtimeGame Game; public Rival Rival; }
        class Room { public BacktoryMatch Match; public List<Seat> Seats = new List<Seat>(); public bool Started; }

        // How long the app's match request waits for a second participant (unscaled engine time).
        public static float MatchWaitSeconds = 10f;

        static int generation, lastId;
        static readonly List<Account> users = new List<Account>();
        static readonly Dictionary<string, BoardDef> boardDefs = new Dictionary<string, BoardDef>();
        static readonly Dictionary<string, List<BoardEntry>> boards = new Dictionary<string, List<BoardEntry>>();
        static readonly Dictionary<string, Dictionary<string, Dictionary<string, object>>> objects = new Dictionary<string, Dictionary<string, Dictionary<string, object>>>();
        static readonly Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();
        static readonly List<Waiter> waiting = new List<Waiter>();
        static readonly Dictionary<string, Room> rooms = new Dictionary<string, Room>();
        static readonly System.Random random = new System.Random();

        public static void Reset()
        {
            generation++;
            lastId = 0;
            users.Clear(); boardDefs.Clear(); boards.Clear(); objects.Clear(); files.Clear(); waiting.Clear(); rooms.Clear();
            MatchWaitSeconds = 10f;
            BacktoryUser.CurrentUser = null;
        }

        // Runs a client callback on the next frame; dropped if the server was Reset meanwhile.
        internal static void Post(Action action)
        {
            int g = generation;
            EngineHost.Later(() => { if (g == generation) action(); });
        }

        static string NewId() { return (++lastId).ToString("x24"); }

        // ---- users

        public static string AddUser(string username, string password)
        {
            var a = FindUser(username);
            if (a != null) { a.Password = password; return a.UserId; }
            return CreateAccount(username, password, false).UserId;
        }

        public static Account FindUser(string username)
        {
            if (string.IsNullOrEmpty(username)) return null;
            return users.FirstOrDefault(u => u.Username == username);
        }

        // Makes the named user the current user directly (no login round trip).
        public static void SetCurrentUser(string username)
        {
            var a = FindUser(username);
            BacktoryUser.CurrentUser = a == null ? null : a.ToUser();
        }

        internal static Account CreateAccount(string username, string password, bool guest)
        {
            var a = new Account { UserId = NewId(), Username = username, Password = password, IsGuest = guest };
            users.Add(a);
            return a;
        }

        internal static Account CreateGuest()
        {
            string name;
            do name = "guest_" + random.Next(100000, 1000000); while (FindUser(name) != null);
            const string letters = "abcdefghijklmnopqrstuvwxyz0123456789";
            string password = new string(Enumerable.Range(0, 12).Select(i => letters[random.Next(letters.Length)]).ToArray());
            return CreateAccount(name, password, true);
        }

        internal static void Rename(Account a, string newUsername) { a.Username = newUsername; }

        internal static string UsernameOf(string userId)
        {
            var a = users.FirstOrDefault(u => u.UserId == userId);
            return a == null ? null : a.Username;
        }

        // ---- leaderboards

        // Board boardId takes the value of `field` (all fields in order when null) from each event named eventName.
        // An event also feeds the board whose id equals its name, unless that id is defined for another event.
        public static void DefineBoard(string boardId, string eventName, string field = null)
        {
            boardDefs[boardId] = new BoardDef { EventName = eventName, Field = field };
        }

        public static void SetScore(string boardId, string username, int score)
        {
            var a = FindUser(username) ?? CreateAccount(username, username, false);
            Store(boardId, a.UserId, new List<int> { score });
        }

        public static List<int> GetScores(string boardId, string username)
        {
            var a = FindUser(username);
            if (a == null || !boards.TryGetValue(boardId, out var list)) return null;
            var e = list.FirstOrDefault(x => x.UserId == a.UserId);
            return e == null ? null : new List<int>(e.Scores);
        }

        internal static void ApplyEvent(string userId, string eventName, List<BacktoryGameEvent.FieldValue> fields)
        {
            var targets = boardDefs.Where(d => d.Value.EventName == eventName).ToList();
            if (!boardDefs.ContainsKey(eventName)) targets.Add(new KeyValuePair<string, BoardDef>(eventName, new BoardDef { EventName = eventName }));
            foreach (var t in targets)
            {
                var scores = fields.Where(f => t.Value.Field == null || f.Name == t.Value.Field).Select(f => f.Value).ToList();
                if (scores.Count > 0) Store(t.Key, userId, scores);
            }
        }

        // The last value sent replaces the user's scores on that board.
        static void Store(string boardId, string userId, List<int> scores)
        {
            if (!boards.TryGetValue(boardId, out var list)) boards[boardId] = list = new List<BoardEntry>();
            var e = list.FirstOrDefault(x => x.UserId == userId);
            if (e == null) list.Add(new BoardEntry { UserId = userId, Scores = scores });
            else e.Scores = scores;
        }

        // Entries by first score, highest first; equal scores keep the order they first reached the board.
        internal static List<BoardEntry> Ranking(string boardId)
        {
            if (!boards.TryGetValue(boardId, out var list)) return new List<BoardEntry>();
            return list.OrderByDescending(e => e.Scores[0]).ToList();
        }

        // ---- objects and files

        public static void PutObject(string className, string objectId, Dictionary<string, object> fields)
        {
            if (!objects.TryGetValue(className, out var table)) objects[className] = table = new Dictionary<string, Dictionary<string, object>>();
            var copy = new Dictionary<string, object>(fields);
            copy["_id"] = objectId;
            table[objectId] = copy;
        }

        public static Dictionary<string, object> GetObject(string className, string objectId)
        {
            if (objectId == null || !objects.TryGetValue(className, out var table) || !table.TryGetValue(objectId, out var fields)) return null;
            return new Dictionary<string, object>(fields);
        }

        internal static void SaveObject(BacktoryObject o)
        {
            string id = o["_id"] as string;
            if (string.IsNullOrEmpty(id)) o["_id"] = id = NewId();
            PutObject(o.ClassName, id, o.Fields);
        }

        public static void PutFile(string address, byte[] bytes) { files[address] = bytes; }

        public static byte[] GetFile(string address) { return address != null && files.TryGetValue(address, out var b) ? b : null; }

        // ---- matchmaking and realtime relay

        public static Rival JoinAsRival(string matchName, string userName)
        {
            var a = FindUser(userName) ?? CreateAccount(userName, userName, false);
            var rival = new Rival { MatchName = matchName, UserName = userName, UserId = a.UserId };
            RequestMatch(matchName, a.UserId, userName, null, rival);
            return rival;
        }

        // Pairs the request with one already waiting under the same match name, or queues it.
        // The app's request gives up after MatchWaitSeconds (OnMatchNotFound); a rival waits until matched or Leave.
        internal static void RequestMatch(string matchName, string userId, string metaData, BacktoryMatchMaking client, Rival rival)
        {
            var me = new Waiter { MatchName = matchName, Participant = new BacktoryMatchParticipant { UserId = userId, MetaData = metaData }, Client = client, Rival = rival };
            var other = waiting.FirstOrDefault(w => w.MatchName == matchName && w.Participant.UserId != userId);
            if (other == null)
            {
                waiting.Add(me);
                if (client != null)
                {
                    var list = new List<BacktoryMatchParticipant> { me.Participant };
                    Post(() => client.OnMatchmakingUpdate?.Invoke(list));
                    Countdown(me, Time.unscaledTime + MatchWaitSeconds);
                }
                return;
            }
            waiting.Remove(other);
            var match = new BacktoryMatch
            {
                MatchId = NewId(),
                Address = "127.0.0.1",
                MatchParticipants = new List<BacktoryMatchParticipant> { other.Participant, me.Participant }
            };
            rooms[match.MatchId] = new Room { Match = match };
            Found(other, match);
            Found(me, match);
        }

        static void Found(Waiter w, BacktoryMatch match)
        {
            if (w.Client != null)
                Post(() => w.Client.OnMatchFound?.Invoke(match));
            else
            {
                w.Rival.Match = match;
                JoinGame(match.MatchId, w.Rival.UserId, w.Rival.UserName, null, w.Rival);
            }
        }

        static void Countdown(Waiter w, float until)
        {
            Post(() =>
            {
                if (!waiting.Contains(w)) return;
                if (Time.unscaledTime < until) { Countdown(w, until); return; }
                waiting.Remove(w);
                w.Client.OnMatchNotFound?.Invoke("No match found in " + MatchWaitSeconds + " seconds");
            });
        }

        static void Deliver(Seat s, Action<BacktoryRealtimeGame> toGame, Action<Rival> toRival)
        {
            Post(() => { if (s.Game != null) toGame(s.Game); else toRival(s.Rival); });
        }

        // Seats a participant; everyone seated hears OnPlayerJoined, and OnGameStarted once all participants sit.
        internal static bool JoinGame(string matchId, string userId, string username, BacktoryRealtimeGame game, Rival rival)
        {
            if (matchId == null || !rooms.TryGetValue(matchId, out var room) || room.Match.MatchParticipants.All(p => p.UserId != userId))
                return false;
            room.Seats.RemoveAll(s => s.UserId == userId);
            room.Seats.Add(new Seat { UserId = userId, Username = username, Game = game, Rival = rival });
            if (game != null) Post(() => game.Listener?.OnOpen?.Invoke());
            var joined = new PlayerJoinedMessage { JoinedUserId = userId, JoinedUsername = username, AllJoinedUserIds = room.Seats.Select(s => s.UserId).ToList() };
            foreach (var s in room.Seats)
                Deliver(s, g => g.OnPlayerJoined?.Invoke(joined), r => { });
            if (!room.Started && room.Match.MatchParticipants.All(p => room.Seats.Any(s => s.UserId == p.UserId)))
            {
                room.Started = true;
                foreach (var s in room.Seats)
                    Deliver(s, g => g.OnGameStarted?.Invoke(), r => r.GameStarted = true);
            }
            return true;
        }

        // Relays a game event to every seated participant, the sender included.
        internal static void SendGameEvent(string matchId, BacktoryRealtimeGame game, Rival rival, string name, Dictionary<string, string> data)
        {
            Room room = null;
            bool seated = matchId != null && rooms.TryGetValue(matchId, out room) && room.Seats.Any(s => s.Game == game && s.Rival == rival);
            if (!seated)
            {
                if (game != null) Post(() => game.OnError?.Invoke("not joined to the match"));
                return;
            }
            var msg = new GameEventMessage { Message = name, Data = data == null ? new Dictionary<string, string>() : new Dictionary<string, string>(data) };
            foreach (var s in room.Seats)
                Deliver(s, g => g.OnGameEvent?.Invoke(msg), r => { r.Received.Add(msg); r.OnEvent?.Invoke(msg); });
        }

        internal static void LeaveGame(string matchId, BacktoryRealtimeGame game, Rival rival)
        {
            if (matchId == null || !rooms.TryGetValue(matchId, out var room)) return;
            var seat = room.Seats.FirstOrDefault(s => s.Game == game && s.Rival == rival);
            if (seat == null) return;
            room.Seats.Remove(seat);
            if (game != null) Post(() => game.Listener?.OnClose?.Invoke());
            var left = new PlayerLeftMessage { UserId = seat.UserId, Username = seat.Username };
            foreach (var s in room.Seats)
                Deliver(s, g => g.OnPlayerLeft?.Invoke(left), r => r.PlayersLeft.Add(left.Username));
            if (room.Seats.Count == 0) rooms.Remove(matchId);
        }
    }
}
