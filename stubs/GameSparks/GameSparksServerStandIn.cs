// Stand-in for the game's GameSparks server (own code, local, no network; see README).
// It records what it is sent in files under Application.persistentDataPath (gs_events.xml, gs_player.xml, the
// operator's settings in gs_config.xml) and answers from them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using GameSparks.Core;
using UnityEngine;

public static class GameSparksServerStandIn
{
    public const string EventsFile = "gs_events.xml", PlayersFile = "gs_player.xml", ConfigFile = "gs_config.xml";

    // Request types or event keys the server refuses while listed; "*" refuses every request (server unreachable).
    public static readonly HashSet<string> refused = new HashSet<string>();

    // The event keys the server knows, with the attributes each one requires.
    static readonly Dictionary<string, string[]> eventKeys = new Dictionary<string, string[]> {
        {"LevelStarted", new[] {"Mode", "LevelNumber"}},
        {"LevelComplete", new[] {"Mode", "LevelNumber"}},
        {"UpdateLastLevelStatus", new[] {"Mode", "LevelNumber", "NumFails"}},
        {"UpdateMiscData", new[] {"UserInfo"}},
        {"DailyLevelHandShake", new[] {"DailyLevelId", "DailyLevelDescription", "DailyLevelReward", "ExpireTimeStampUTC"}},
        {"DailyLevelCompleted", new[] {"DailyLevelId"}},
        {"BuySaveMeSwordH", new[] {"HCost"}},
        {"BuySaveMeH", new[] {"HCost"}},
        {"BuyExtraSlashH", new[] {"HCost"}},
        {"BuySoftCoinsH", new[] {"HCost", "SGain"}},
        {"IAPReceipt", new[] {"ProductId", "Receipt"}},
        {"ProcessGift", new[] {"GiftCodePrefix"}},
        {"CollectableWon", new[] {"Name"}},
        {"SpecialOfferStarted", new[] {"Name", "EndTS"}},
        {"SpecialOfferEnd", new[] {"Name", "Result"}},
        {"StoreOpened", new[] {"Reason"}},
        {"StoreClosed", new[] {"Duration"}},
        {"UnlockBonus", new[] {"BonusName"}},
        {"UnlockBooster", new[] {"BName", "BAmount"}},
        {"UnlockRoadBlock", new[] {"RoadBlockID"}},
        {"UpdateEnergyStatus", new[] {"EnergyStatus"}},
        {"UseBooster", new[] {"BName", "BAmount"}},
        {"UseTempVGood", new[] {"TName"}},
        {"TMP_ADD_HARD_COIN", new[] {"HGain"}},
        {"SettingsChange", new[] {"LanguageCode"}},
        {"TmpModuleTest", new string[0]},
        {"FacebookConnect", new[] {"FacebookId"}},
        {"FacebookDisconnect", new string[0]},
        {"SendFriendMessage", new[] {"Type", "To"}},
        {"ProcessMessage", new[] {"MessageId"}},
    };

    static readonly List<Action> pending = new List<Action>();
    static bool hooked;
    static string playerId;

    // The server handles the request at once; the answer reaches the callback on the next frame.
    public static void Send(GSData request, Action<GSObject> callback)
    {
        GSObject response = Handle(request);
        if (!hooked) {
            hooked = true;
            Engine.OnStep += DeliverPending;
        }
        pending.Add(() => callback(response));
    }

    // Hands the answers waiting so far to their callbacks (each frame does this).
    public static void DeliverPending()
    {
        Action[] batch = pending.ToArray();
        pending.Clear();
        foreach (Action a in batch) {
            try { a(); } catch (Exception e) { Debug.LogException(e); }
        }
    }

    public static void Reset()
    {
        pending.Clear();
        refused.Clear();
        playerId = null;
    }

    // Operator settings: the SessionData block (news, ads, store badges) sent with each sign-in, and per level set (mode)
    // the level-start parameters merged into the level answers.
    public static void SetSessionData(GSData sessionData) { Configure("SessionData", sessionData); }
    public static void SetLevelStartParameters(string mode, GSData parameters) { Configure("levelStartParameters." + mode, parameters); }
    // The offers (by key, true when allowed) a player gets when first seen, kept in that player's record; and the operator's
    // special offer runs (by key: name, offerId, duration, optional endTS) sent to every player with the profile.
    public static void SetNewPlayerOffers(GSData offers) { Configure("offers", offers); }
    public static void SetSpecialOffers(GSData specialOffers) { Configure("specialOffers", specialOffers); }

    // A value of a player's record, such as the Facebook friends ("friends": {id, name}) and the inbox ("messages":
    // {id, type, from, name}) the server holds for the player.
    public static void SetPlayerData(string id, string key, object value)
    {
        GSData players = Load(PlayersFile);
        Child(players.BaseData, id)[key] = GSData.Plain(value);
        Save(PlayersFile, players);
    }

    // Each recorded event: eventKey, playerId, time (seconds, UTC) and attributes.
    public static List<GSData> ReadEvents()
    {
        var list = new List<GSData>();
        XmlDocument doc = LoadXml(EventsFile);
        if (doc != null)
            foreach (XmlElement e in doc.DocumentElement.ChildNodes)
                list.Add(new GSData(new Dictionary<string, object> {
                    {"eventKey", e.GetAttribute("key")}, {"playerId", e.GetAttribute("player")},
                    {"time", long.Parse(e.GetAttribute("time"), CultureInfo.InvariantCulture)}, {"attributes", ReadNode(e)}}));
        return list;
    }

    static GSObject Handle(GSData request)
    {
        string type = (request.GetString("@class") ?? "").TrimStart('.');
        string key = request.GetString("eventKey");
        var answer = new Dictionary<string, object> {{"@class", type == "DeviceAuthenticationRequest" ? ".AuthenticationResponse" : "." + type.Replace("Request", "Response")}};
        var error = new Dictionary<string, object>();
        string[] required;
        // Only DeviceAuthenticationRequest, LogEventRequest and LogChallengeEventRequest are
        // handled here. Any other request type gets an UNSUPPORTED error, including the
        // leaderboard requests that the GameSparks platform answers.
        if (refused.Contains("*") || refused.Contains(type) || (key != null && refused.Contains(key)))
            error["server"] = "UNAVAILABLE";
        else if (type == "DeviceAuthenticationRequest")
            Try(() => Authenticate(request, answer, error), error);
        else if (type != "LogEventRequest" && type != "LogChallengeEventRequest")
            error["@class"] = "UNSUPPORTED";
        else if (playerId == null)
            error["authentication"] = "NOTAUTHORIZED";
        else if (key == null || !eventKeys.TryGetValue(key, out required))
            error["eventKey"] = "INVALID";
        else {
            foreach (string attribute in required)
                if (!request.ContainsKey(attribute)) error[attribute] = "REQUIRED";
            // No challenge is ever created here, so no challenge instance exists to log an event in.
            if (type == "LogChallengeEventRequest") error["challengeInstanceId"] = "INVALID";
            if (error.Count == 0) Try(() => Record(key, request, answer, error), error);
        }
        if (error.Count > 0) answer["error"] = error;
        return new GSObject(answer);
    }

    static void Try(Action handle, Dictionary<string, object> error)
    {
        try {
            handle();
        } catch (Exception e) {
            Debug.LogException(e);
            error["server"] = "ERROR";
        }
    }

    static void Authenticate(GSData request, Dictionary<string, object> answer, Dictionary<string, object> error)
    {
        string id = request.GetString("deviceId");
        if (string.IsNullOrEmpty(id)) {
            error["deviceId"] = "REQUIRED";
            return;
        }
        GSData players = Load(PlayersFile);
        bool isNew = !players.ContainsKey(id);
        Dictionary<string, object> player = Child(players.BaseData, id);
        if (isNew) {
            player["created"] = Now();
            player["displayName"] = "Player " + id.Substring(0, Math.Min(6, id.Length));
            object offers;
            if (Load(ConfigFile).BaseData.TryGetValue("offers", out offers)) player["offers"] = offers;
        }
        player["deviceOS"] = request.GetString("deviceOS") ?? "";
        player["lastSeen"] = Now();
        Save(PlayersFile, players);
        playerId = id;
        answer["userId"] = id;
        answer["displayName"] = player["displayName"];
        answer["newPlayer"] = isNew;
        answer["scriptData"] = Profile(player);
    }

    // The profile as the client's ServerData reads it, built from what this player's records hold.
    static Dictionary<string, object> Profile(Dictionary<string, object> player)
    {
        var p = new Dictionary<string, object> {{"playerId", playerId}, {"displayName", player["displayName"]}};
        foreach (string k in new[] {"hardCoins", "softCoins", "VGoods", "completedDailyLevels", "dailyLevelsProgressVersion", "gifts", "offers"})
            if (player.ContainsKey(k)) p[k] = player[k];
        p["segments"] = new Dictionary<string, object> {{"IAP", player.ContainsKey("IAP") ? "true" : "false"}};
        var progress = new Dictionary<string, object>();
        foreach (var mode in Child(player, "levels"))
            if (((Dictionary<string, object>)mode.Value).ContainsKey("progress")) progress[mode.Key] = ((Dictionary<string, object>)mode.Value)["progress"];
        if (progress.Count > 0) p["level_progress"] = progress;
        object sessionData, specialOffers;
        GSData config = Load(ConfigFile);
        if (config.BaseData.TryGetValue("SessionData", out sessionData)) p["SessionData"] = sessionData;
        if (config.BaseData.TryGetValue("specialOffers", out specialOffers)) p["specialOffers"] = specialOffers;
        return p;
    }

    static void Record(string key, GSData request, Dictionary<string, object> answer, Dictionary<string, object> error)
    {
        long now = Now();
        var attributes = new Dictionary<string, object>(request.BaseData);
        attributes.Remove("@class");
        attributes.Remove("eventKey");
        AppendEvent(key, attributes, now);

        GSData players = Load(PlayersFile);
        Dictionary<string, object> player = Child(players.BaseData, playerId);
        var script = new Dictionary<string, object>();
        string mode = request.GetString("Mode");
        long level = request.GetNumber("LevelNumber") ?? 0;
        switch (key) {
        case "LevelStarted":
            Child(Child(player, "levels"), mode)["current"] = level;
            script["levelStartParameters"] = LevelStartParameters(player, mode, level);
            break;
        case "UpdateLastLevelStatus":
            Child(Child(Child(player, "levels"), mode), "fails")[level.ToString(CultureInfo.InvariantCulture)] = request.GetNumber("NumFails") ?? 0;
            script["levelStartParameters"] = LevelStartParameters(player, mode, level);
            break;
        case "LevelComplete":
            Dictionary<string, object> m = Child(Child(player, "levels"), mode);
            if (level > Number(m, "completed")) m["completed"] = level;
            m["progress"] = new Dictionary<string, object> {{"LevelNumber", Number(m, "completed")}, {"Stars", request.GetNumber("Stars") ?? 0}, {"Score", request.GetNumber("Score") ?? 0}};
            Add(player, "softCoins", request.GetNumber("SGain") ?? 0);
            script["levelStartParameters"] = LevelStartParameters(player, mode, level + 1);
            break;
        case "UpdateMiscData":
            GSData info = request.GetGSData("UserInfo");
            if (info == null) {
                error["UserInfo"] = "INVALID";
                break;
            }
            player["userInfo"] = info.BaseData;
            foreach (string k in new[] {"hardCoins", "softCoins"})
                if (info.GetNumber(k).HasValue) player[k] = info.GetNumber(k).Value;
            break;
        case "DailyLevelHandShake":
            HandShake(player, request, script, now);
            break;
        case "DailyLevelCompleted":
            Child(player, "completedDailyLevels")[request.GetString("DailyLevelId")] = true;
            player["dailyLevelsProgressVersion"] = Number(player, "dailyLevelsProgressVersion") + 1;
            Gain(player, request, "VGoods");
            break;
        case "BuySaveMeSwordH": case "BuySaveMeH": case "BuyExtraSlashH": case "BuySoftCoinsH":
            player["hardCoins"] = Math.Max(0, Number(player, "hardCoins") - (request.GetNumber("HCost") ?? 0));
            Add(player, "softCoins", request.GetNumber("SGain") ?? 0);
            break;
        case "ProcessGift":
            Child(player, "gifts")[request.GetString("GiftCodePrefix")] = true;
            Gain(player, request, "Goods");
            break;
        case "FacebookConnect":
            player["facebookId"] = request.GetString("FacebookId");
            if (request.GetString("DisplayName") != null) player["displayName"] = request.GetString("DisplayName");
            script["friends"] = List(player, "friends").ConvertAll(f => Friend(players, (Dictionary<string, object>)f));
            script["messages"] = List(player, "messages");
            break;
        case "FacebookDisconnect":
            player.Remove("facebookId");
            break;
        case "SendFriendMessage":
            foreach (string to in request.GetString("To").Split(','))
                Deliver(players, to, request.GetString("Type"), player);
            break;
        case "ProcessMessage":
            List<object> inbox = List(player, "messages");
            var message = inbox.Find(m => (m as Dictionary<string, object>)?["id"] as string == request.GetString("MessageId")) as Dictionary<string, object>;
            if (message == null) {
                error["MessageId"] = "INVALID";
                break;
            }
            inbox.Remove(message);
            if (request.GetString("Reply") != null) Deliver(players, message["from"] as string, request.GetString("Reply"), player);
            break;
        case "IAPReceipt":
            Child(player, "receipts")[request.GetString("Receipt")] = request.GetString("ProductId");
            player["IAP"] = true;
            Add(player, "hardCoins", request.GetNumber("HGain") ?? 0);
            Add(player, "softCoins", request.GetNumber("SGain") ?? 0);
            break;
        }
        if (player.ContainsKey("hardCoins")) script["hardCoins"] = player["hardCoins"];
        if (player.ContainsKey("softCoins")) script["softCoins"] = player["softCoins"];
        Save(PlayersFile, players);
        answer["scriptData"] = script;
    }

    // Stores the proposed daily challenge (accepted) unless the stored one is still running with the same or a later id,
    // which is then answered instead.
    static void HandShake(Dictionary<string, object> player, GSData request, Dictionary<string, object> script, long now)
    {
        object stored;
        var current = player.TryGetValue("currentDailyLevel", out stored) ? (Dictionary<string, object>)stored : null;
        long storedId, proposedId;
        bool keep = current != null && Number(current, "ExpireTimeStampUTC") > now
            && long.TryParse((string)current["DailyLevelId"], out storedId) && long.TryParse(request.GetString("DailyLevelId"), out proposedId)
            && storedId >= proposedId;
        if (!keep) {
            current = new Dictionary<string, object>();
            foreach (string k in new[] {"DailyLevelId", "DailyLevelDescription", "DailyLevelReward", "ExpireTimeStampUTC"})
                current[k] = request.BaseData[k];
            player["currentDailyLevel"] = current;
        }
        script["currentDailyLevel"] = current;
        script["secondsLeft"] = Math.Max(0, Number(current, "ExpireTimeStampUTC") - now);
        script["accepted"] = !keep;
    }

    // The parameters stored for the level set (mode): the operator's settings for it, the level and, as difficulty,
    // the fails reported for that level.
    static Dictionary<string, object> LevelStartParameters(Dictionary<string, object> player, string mode, long level)
    {
        Dictionary<string, object> m = Child(Child(player, "levels"), mode);
        var parameters = new Dictionary<string, object>();
        GSData tuning = Load(ConfigFile).GetGSData("levelStartParameters." + mode);
        if (tuning != null)
            foreach (var kv in tuning.BaseData) parameters[kv.Key] = kv.Value;
        parameters["levelMode"] = mode;
        parameters["levelNumber"] = level;
        parameters["difficulty"] = Number(Child(m, "fails"), level.ToString(CultureInfo.InvariantCulture));
        m["parameters"] = parameters;
        return parameters;
    }

    // The player who signed in with that Facebook id, if the server knows one.
    static Dictionary<string, object> PlayerWith(GSData players, string facebookId)
    {
        foreach (object p in players.BaseData.Values) {
            var player = p as Dictionary<string, object>;
            if (player != null && facebookId != null && player.ContainsKey("facebookId") && (string)player["facebookId"] == facebookId)
                return player;
        }
        return null;
    }

    static void Deliver(GSData players, string facebookId, string type, Dictionary<string, object> sender)
    {
        Dictionary<string, object> player = PlayerWith(players, facebookId);
        if (player != null)
            List(player, "messages").Add(new Dictionary<string, object> {
                {"id", Guid.NewGuid().ToString("N")}, {"type", type}, {"from", sender["facebookId"]}, {"name", sender["displayName"]}});
    }

    // A friend with, when the friend plays here, the level they play in each mode (the one after the last completed).
    static object Friend(GSData players, Dictionary<string, object> friend)
    {
        Dictionary<string, object> player = PlayerWith(players, friend["id"] as string);
        if (player == null) return friend;
        var levels = new Dictionary<string, object>();
        foreach (var mode in Child(player, "levels"))
            levels[mode.Key] = Number((Dictionary<string, object>)mode.Value, "completed") + 1;
        return new Dictionary<string, object>(friend) {{"levels", levels}};
    }

    static List<object> List(Dictionary<string, object> d, string key)
    {
        object v;
        if (!d.TryGetValue(key, out v) || !(v is List<object>)) d[key] = v = new List<object>();
        return (List<object>)v;
    }

    static void Gain(Dictionary<string, object> player, GSData request, string goodsKey)
    {
        Add(player, "hardCoins", request.GetNumber("HGain") ?? 0);
        Add(player, "softCoins", request.GetNumber("SGain") ?? 0);
        GSData goods = request.GetGSData(goodsKey);
        if (goods != null)
            foreach (var kv in goods.BaseData)
                if (GSData.IsNumber(kv.Value)) Add(Child(player, "VGoods"), kv.Key, Convert.ToInt64(kv.Value));
    }

    static void Add(Dictionary<string, object> d, string key, long amount)
    {
        if (amount != 0 || d.ContainsKey(key)) d[key] = Number(d, key) + amount;
    }

    static long Number(Dictionary<string, object> d, string key)
    {
        object v;
        return d.TryGetValue(key, out v) && GSData.IsNumber(v) ? Convert.ToInt64(v) : 0;
    }

    static Dictionary<string, object> Child(IDictionary<string, object> d, string key)
    {
        object v;
        if (!d.TryGetValue(key ?? "", out v) || !(v is Dictionary<string, object>)) d[key ?? ""] = v = new Dictionary<string, object>();
        return (Dictionary<string, object>)v;
    }

    static long Now() { return DateTimeOffset.UtcNow.ToUnixTimeSeconds(); }

    static void Configure(string key, GSData value)
    {
        GSData config = Load(ConfigFile);
        if (value == null) config.BaseData.Remove(key);
        else config.BaseData[key] = GSData.Plain(value);
        Save(ConfigFile, config);
    }

    // Files: <data> holding <v k="key" t="s|n|d|b|o|l">; events as <event key player time> holding their attributes.
    static string PathOf(string file) { return Path.Combine(Application.persistentDataPath, file); }

    static XmlDocument LoadXml(string file)
    {
        if (!File.Exists(PathOf(file))) return null;
        var doc = new XmlDocument();
        doc.Load(PathOf(file));
        return doc;
    }

    static GSData Load(string file)
    {
        XmlDocument doc = LoadXml(file);
        return new GSData(doc != null ? ReadNode(doc.DocumentElement) : null);
    }

    static void Save(string file, GSData data)
    {
        var doc = new XmlDocument();
        doc.AppendChild(doc.CreateElement("data"));
        WriteNode(doc.DocumentElement, data.BaseData);
        doc.Save(PathOf(file));
    }

    static void AppendEvent(string key, Dictionary<string, object> attributes, long time)
    {
        XmlDocument doc = LoadXml(EventsFile);
        if (doc == null) {
            doc = new XmlDocument();
            doc.AppendChild(doc.CreateElement("events"));
        }
        XmlElement e = doc.CreateElement("event");
        e.SetAttribute("key", key);
        e.SetAttribute("player", playerId);
        e.SetAttribute("time", time.ToString(CultureInfo.InvariantCulture));
        WriteNode(e, attributes);
        doc.DocumentElement.AppendChild(e);
        doc.Save(PathOf(EventsFile));
    }

    static void WriteNode(XmlElement parent, object value)
    {
        var dict = value as IDictionary<string, object>;
        var items = dict != null ? (IEnumerable<KeyValuePair<string, object>>)dict
            : ((List<object>)value).ConvertAll(o => new KeyValuePair<string, object>(null, o));
        foreach (var kv in items) {
            if (kv.Value == null) continue;
            XmlElement e = parent.OwnerDocument.CreateElement("v");
            if (kv.Key != null) e.SetAttribute("k", kv.Key);
            object v = kv.Value;
            string t = v is string ? "s" : v is bool ? "b" : v is double || v is float ? "d" : GSData.IsNumber(v) ? "n" : v is List<object> ? "l" : "o";
            e.SetAttribute("t", t);
            if (t == "o" || t == "l") WriteNode(e, v);
            else e.InnerText = t == "b" ? ((bool)v ? "true" : "false") : Convert.ToString(v, CultureInfo.InvariantCulture);
            parent.AppendChild(e);
        }
    }

    static Dictionary<string, object> ReadNode(XmlElement parent)
    {
        var d = new Dictionary<string, object>();
        foreach (XmlElement e in parent.ChildNodes) d[e.GetAttribute("k")] = ReadValue(e);
        return d;
    }

    static object ReadValue(XmlElement e)
    {
        switch (e.GetAttribute("t")) {
        case "n": return long.Parse(e.InnerText, CultureInfo.InvariantCulture);
        case "d": return double.Parse(e.InnerText, CultureInfo.InvariantCulture);
        case "b": return e.InnerText == "true";
        case "o": return ReadNode(e);
        case "l":
            var list = new List<object>();
            foreach (XmlElement c in e.ChildNodes) list.Add(ReadValue(c));
            return list;
        default: return e.InnerText;
        }
    }
}
