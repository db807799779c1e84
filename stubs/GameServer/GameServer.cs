// Stand-in for the game's server (players, inboxes and ally codes held in memory), for the tests and
// the example: an HttpListener on a loopback URL that answers the two commands the game sends,
// SyncInbox and AskAllyByCode. Request: POST {"command", "playerId", "context"}; answer: the
// result as JSON, or an HTTP error with {"error": text}.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

public class GameServer : IDisposable
{
    /// <summary>Amount of FriendCoin held by the gift a player gets when a friend plays with them.</summary>
    public const int FriendUsedGiftCoins = 10;

    class Player
    {
        public string Id, Inbox, Nickname, Code;
        public int LastAcceptedGID;
        public List<JObject> Messages = new List<JObject>();
    }

    readonly HttpListener _listener = new HttpListener();
    readonly object _lock = new object();
    readonly Dictionary<string, Player> _players = new Dictionary<string, Player>();
    readonly List<JObject> _globalMessages = new List<JObject>();
    DateTime _lastStamp = DateTime.MinValue;
    int _lastGlobalGID;

    /// <param name="url">Loopback prefix such as "http://127.0.0.1:8089/".</param>
    public GameServer(string url)
    {
        _listener.Prefixes.Add(url);
    }

    public void Start()
    {
        _listener.Start();
        Task.Run(Listen);
    }

    public void Dispose()
    {
        _listener.Close();
    }

    /// <summary>Stand-in only: registers a player and returns its ally code.</summary>
    public string AddPlayer(string playerId, string nickname)
    {
        lock (_lock)
        {
            Player player = GetPlayer(playerId);
            player.Nickname = nickname;
            return player.Code;
        }
    }

    /// <summary>Stand-in only: the ally code of a player, or null for an unknown player.</summary>
    public string CodeOf(string playerId)
    {
        lock (_lock)
        {
            Player player;
            return _players.TryGetValue(playerId, out player) ? player.Code : null;
        }
    }

    /// <summary>Stand-in only: adds a message every player gets; returns its GID.</summary>
    public int AddGlobalMessage(string title, string summary, string body)
    {
        lock (_lock)
        {
            _globalMessages.Add(new JObject { ["GID"] = ++_lastGlobalGID, ["MsgType"] = "Message", ["Title"] = title,
                ["Summary"] = summary, ["Body"] = body, ["sentDate"] = Stamp() });
            return _lastGlobalGID;
        }
    }

    async Task Listen()
    {
        while (_listener.IsListening)
        {
            HttpListenerContext context;
            try { context = await _listener.GetContextAsync(); }
            catch (Exception) { return; }
            Answer(context);
        }
    }

    void Answer(HttpListenerContext context)
    {
        int status = 200;
        string answer;
        try
        {
            JObject request = JObject.Parse(new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd());
            lock (_lock)
            {
                Player player = GetPlayer((string)request["playerId"]);
                JObject parameters = request["context"] as JObject ?? new JObject();
                switch ((string)request["command"])
                {
                    case "SyncInbox": answer = SyncInbox(player, parameters).ToString(); break;
                    case "AskAllyByCode": answer = AskAllyByCode((string)parameters["allyCode"]); break;
                    default: throw new InvalidDataException("unknown command " + request["command"]);
                }
            }
        }
        catch (Exception e)
        {
            status = 400;
            answer = new JObject { ["error"] = e.Message }.ToString();
        }
        byte[] bytes = Encoding.UTF8.GetBytes(answer);
        context.Response.StatusCode = status;
        context.Response.ContentType = "application/json";
        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        context.Response.Close();
    }

    /// <summary>A player is registered on its first request.</summary>
    Player GetPlayer(string playerId)
    {
        if (string.IsNullOrEmpty(playerId))
        {
            throw new InvalidDataException("no playerId");
        }
        Player player;
        if (!_players.TryGetValue(playerId, out player))
        {
            player = new Player { Id = playerId, Inbox = "inbox-" + playerId, Nickname = playerId, Code = (100001 + _players.Count).ToString() };
            _players[playerId] = player;
        }
        return player;
    }

    /// <summary>Send times strictly increase, so messages keep the order they were sent in.</summary>
    DateTime Stamp()
    {
        DateTime now = DateTime.UtcNow;
        _lastStamp = now > _lastStamp ? now : _lastStamp.AddTicks(1);
        return _lastStamp;
    }

    JObject AsAlly(Player player)
    {
        return new JObject { ["objectId"] = player.Id, ["playerInbox"] = player.Inbox, ["nickname"] = player.Nickname, ["bot"] = false };
    }

    /// <summary>
    /// Routes the outbox messages not accepted before (GID above the last accepted one) to their
    /// recipients, then answers the player's messages newer than lastPersonalMsg and the global ones.
    /// </summary>
    JObject SyncInbox(Player player, JObject parameters)
    {
        JToken outbox = parameters["msgsToSend"];
        JArray toSend = outbox != null && outbox.Type == JTokenType.Object ? outbox["Messages"] as JArray : null;
        foreach (JToken sent in toSend ?? new JArray())
        {
            int gid = (int)sent["GID"];
            if (gid <= player.LastAcceptedGID)
            {
                continue;
            }
            player.LastAcceptedGID = gid;
            JArray sentParams = sent["Params"] as JArray;
            if (sentParams != null && sentParams.Count > 0)
            {
                player.Nickname = (string)sentParams[0];
            }
            Player recipient = _players.Values.FirstOrDefault(p => p.Inbox == (string)sent["playerInbox"]);
            if (recipient != null)
            {
                recipient.Messages.Add(MakeMessage(player, gid, (string)sent["type"], (string)sent["message"], sent["Params"]));
            }
        }
        DateTime lastPersonalMsg = parameters["lastPersonalMsg"] != null ? (DateTime)parameters["lastPersonalMsg"] : DateTime.MinValue;
        return new JObject
        {
            ["lastMsgSentGID"] = player.LastAcceptedGID,
            ["personalMsgs"] = new JObject { ["Messages"] = new JArray(player.Messages.Where(m => (DateTime)m["sentDate"] > lastPersonalMsg.ToUniversalTime())) },
            ["globalMsgs"] = new JObject { ["Messages"] = new JArray(_globalMessages) }
        };
    }

    /// <summary>The message a recipient gets for each kind of outbox message.</summary>
    JObject MakeMessage(Player sender, int gid, string type, string text, JToken parameters)
    {
        string msgType = "Message", key;
        JObject gift = null;
        switch (type)
        {
            case "Greeting": key = "greetingmsg"; break;
            case "FriendUsedGift":
                key = "afriendusedyou";
                gift = new JObject { ["Items"] = new JArray(new JObject { ["ItemType"] = "SpecialItem", ["Amount"] = FriendUsedGiftCoins, ["ItemId"] = "FriendCoin" }) };
                break;
            case "Invite": key = "invitemsg"; msgType = "Invite"; break;
            case "InviteAccept": key = "acceptinvitemsg"; msgType = "InviteAccept"; break;
            case "InviteDecline": key = "declineinvitemsg"; msgType = "InviteDecline"; break;
            case "Uninvite": key = "uninvitemsg"; msgType = "InviteDecline"; break;
            default: throw new InvalidDataException("unknown message type " + type);
        }
        return new JObject
        {
            ["GID"] = gid, ["Sender"] = AsAlly(sender), ["MsgType"] = msgType, ["Title"] = key + "_title",
            ["Summary"] = text ?? key + "_summary", ["Body"] = text ?? key + "_body", ["Params"] = parameters,
            ["Gift"] = gift, ["sentDate"] = Stamp()
        };
    }

    string AskAllyByCode(string code)
    {
        Player found = _players.Values.FirstOrDefault(p => p.Code == code);
        return found == null ? "null" : AsAlly(found).ToString();
    }
}
