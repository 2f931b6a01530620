// Stand-in for the game's backend server: serves the /api/... calls of SGBackend, SGCustomAnalytics and
// WebClient on 127.0.0.1, in memory, in the wire format of SGWebRequest (POST; zipped unless plain=True).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace DalriVex.Backend
{
    public class BackendServer : LoopbackServer
    {
        // Reply codes of {result:"error", code}; register passes the code on as its status.
        public const int CodeOtherError = 1;
        public const int CodeBusyNick = 2;
        public const int CodeBadNick = 3;
        public const int CodeBadToken = 4;

        static readonly JsonSerializerOptions writeOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        static readonly JsonDocumentOptions readOptions = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };
        static readonly string[] tokenPaths = { "/api/get_data", "/api/set_data", "/api/change_did", "/api/set_timer", "/api/get_timers", "/api/ladder", "/api/abuse", "/api/get_facebook_players" };

        readonly object sync = new object();
        int nextPid = 1000;

        public string DataFolder { get; private set; }

        public List<BackendAccount> Accounts { get; } = new List<BackendAccount>();

        // Bodies of /api/abuse, with "from" = the sender's pid added.
        public List<JsonNode> AbuseReports { get; } = new List<JsonNode>();

        public List<JsonNode> Events { get; } = new List<JsonNode>();

        public List<JsonNode> CustomEvents { get; } = new List<JsonNode>();

        // Port 0 picks a free port.
        public static BackendServer Start(int port, string dataFolder)
        {
            var server = new BackendServer { DataFolder = dataFolder };
            server.Listen(port, "Backend");
            return server;
        }

        public BackendAccount FindAccount(string pid)
        {
            lock (sync)
            {
                return Accounts.FirstOrDefault(a => a.Pid == pid);
            }
        }

        protected override void Serve(HttpListenerContext context)
        {
            // The raw query is split by hand: base64 tokens carry '+', which the usual decoding turns into a space.
            var raw = context.Request.RawUrl ?? "/";
            var mark = raw.IndexOf('?');
            var path = "/" + (mark < 0 ? raw : raw.Substring(0, mark)).TrimStart('/');
            var query = new Dictionary<string, string>();
            if (mark >= 0)
            {
                foreach (var pair in raw.Substring(mark + 1).Split('&', StringSplitOptions.RemoveEmptyEntries))
                {
                    var eq = pair.IndexOf('=');
                    query[eq < 0 ? pair : pair.Substring(0, eq)] = eq < 0 ? string.Empty : Uri.UnescapeDataString(pair.Substring(eq + 1));
                }
            }
            string plain, token;
            var zipped = !(query.TryGetValue("plain", out plain) && plain == "True");
            query.TryGetValue("token", out token);

            var body = new MemoryStream();
            context.Request.InputStream.CopyTo(body);
            var bytes = body.ToArray();
            var text = Encoding.UTF8.GetString(zipped && bytes.Length > 0 ? Unzip(bytes) : bytes);

            JsonNode reply;
            lock (sync)
            {
                reply = Handle(path, text, token);
            }
            if (reply == null)
            {
                context.Response.StatusCode = 404;
                context.Response.Close();
                return;
            }
            var answer = Encoding.UTF8.GetBytes(reply.ToJsonString(writeOptions));
            context.Response.ContentType = zipped ? "application/zip" : "application/json; charset=utf-8";
            context.Response.Close(zipped ? Zip(answer) : answer, false);
        }

        JsonNode Handle(string path, string text, string token)
        {
            var body = ParseObject(text);
            switch (path)
            {
                case "/api/register":
                    return Register(body);
                case "/api/restore_account":
                    return Restore(body);
                case "/api/get_files":
                    return Files();
                case "/api/event":
                    Events.Add((JsonNode)body ?? JsonValue.Create(text));
                    return Ok(null);
                case "/api/custom_event":
                    CustomEvents.Add((JsonNode)body ?? JsonValue.Create(text));
                    return Ok(null);
                case "/api/iap2":
                    // Unpaid: no receipt is ever accepted.
                    return Error(CodeOtherError);
            }
            if (!tokenPaths.Contains(path))
            {
                return null;
            }
            var account = FindByToken(token);
            if (account == null)
            {
                return Error(CodeBadToken);
            }
            body = body ?? new JsonObject();
            switch (path)
            {
                case "/api/get_data":
                    var data = ParseObject(account.Save) ?? new JsonObject();
                    data["info"] = account.Info.DeepClone();
                    return Ok(data);
                case "/api/set_data":
                    var info = body["info"] as JsonObject;
                    if (info == null || body.Count != 1)
                    {
                        account.Save = text;
                    }
                    if (info != null)
                    {
                        Merge(account, info);
                    }
                    return Ok(null);
                case "/api/change_did":
                    account.DeviceId = Str(body["device_id"]);
                    return Ok(null);
                case "/api/set_timer":
                    account.Timers[Str(body["name"]) ?? string.Empty] = DateTime.UtcNow.AddSeconds(Num(body["value_seconds"]));
                    return Ok(null);
                case "/api/get_timers":
                    var timers = new JsonObject();
                    foreach (var timer in account.Timers)
                    {
                        timers[timer.Key] = Math.Max(0, (int)Math.Ceiling((timer.Value - DateTime.UtcNow).TotalSeconds));
                    }
                    return Ok(timers);
                case "/api/ladder":
                    return Ladder(body);
                case "/api/abuse":
                    body["from"] = account.Pid;
                    AbuseReports.Add(body);
                    return Ok(null);
                default:
                    return FacebookPlayers(body);
            }
        }

        JsonNode Register(JsonObject body)
        {
            var nickname = (Str(body?["nickname"]) ?? string.Empty).Trim();
            var ignoreDup = body?["ignore_dup"] != null && string.Equals(Str(body["ignore_dup"]), "true", StringComparison.OrdinalIgnoreCase);
            if (nickname.Length == 0)
            {
                return Error(CodeBadNick);
            }
            if (!ignoreDup && Accounts.Any(a => string.Equals(a.Nickname, nickname, StringComparison.OrdinalIgnoreCase)))
            {
                return Error(CodeBusyNick);
            }
            var account = new BackendAccount
            {
                Pid = (nextPid++).ToString(CultureInfo.InvariantCulture),
                Password = Guid.NewGuid().ToString("N"),
                DeviceId = Str(body["device_id"]),
            };
            account.Info = new JsonObject
            {
                ["pid"] = account.Pid,
                ["nickname"] = nickname,
                ["device_id"] = account.Password,
                ["level"] = 1,
                ["rating"] = 0,
            };
            Accounts.Add(account);
            // The game builds its credentials from data.pid and data.device_id, so the password goes there.
            return Ok(new JsonObject { ["pid"] = account.Pid, ["device_id"] = account.Password });
        }

        JsonNode Restore(JsonObject body)
        {
            var facebookId = Str(body?["facebook_id"]);
            var result = new JsonArray();
            foreach (var account in Accounts.Where(a => !string.IsNullOrEmpty(facebookId) && Str(a.Info["facebook_id"]) == facebookId))
            {
                result.Add(account.Info.DeepClone());
            }
            return Ok(new JsonObject { ["result"] = result });
        }

        JsonNode Ladder(JsonObject body)
        {
            var min = Num(body["min_rating"]);
            var max = body["max_rating"] == null ? double.MaxValue : Num(body["max_rating"]);
            var limit = (int)Num(body["limit"]);
            var except = Str(body["except_id"]);
            var best = string.Equals(Str(body["ordering"]), "true", StringComparison.OrdinalIgnoreCase);
            var found = Accounts.Where(a => a.Pid != except && Num(a.Info["rating"]) >= min && Num(a.Info["rating"]) <= max);
            found = best ? found.OrderByDescending(a => Num(a.Info["rating"])) : found.OrderBy(a => Num(a.Info["rating"]));
            var result = new JsonArray();
            foreach (var account in limit > 0 ? found.Take(limit) : found)
            {
                var info = (JsonObject)account.Info.DeepClone();
                info.Remove("device_id");
                result.Add(info);
            }
            return Ok(new JsonObject { ["result"] = result });
        }

        JsonNode FacebookPlayers(JsonObject body)
        {
            var ids = (body["ids"] as JsonArray ?? new JsonArray()).Select(Str).ToList();
            var result = new JsonArray();
            foreach (var account in Accounts.Where(a => !string.IsNullOrEmpty(Str(a.Info["facebook_id"])) && ids.Contains(Str(a.Info["facebook_id"]))))
            {
                result.Add(new JsonObject
                {
                    ["facebook_id"] = Str(account.Info["facebook_id"]),
                    ["pid"] = account.Pid,
                    ["level"] = Num(account.Info["level"]),
                    ["nickname"] = account.Nickname,
                    ["elo"] = Num(account.Info["rating"]),
                });
            }
            return Ok(new JsonObject { ["result"] = result });
        }

        JsonNode Files()
        {
            var items = new JsonArray();
            if (DataFolder != null && Directory.Exists(DataFolder))
            {
                foreach (var file in Directory.GetFiles(DataFolder, "*.csv").OrderBy(f => f, StringComparer.Ordinal))
                {
                    var content = File.ReadAllText(file);
                    items.Add(new JsonObject
                    {
                        ["version"] = new DateTimeOffset(File.GetLastWriteTimeUtc(file)).ToUnixTimeSeconds(),
                        ["filename"] = Path.GetFileName(file),
                        ["etag"] = Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(content))),
                        ["public_link"] = string.Empty,
                        ["content"] = content,
                    });
                }
            }
            return new JsonObject { ["result"] = "0", ["data"] = items };
        }

        BackendAccount FindByToken(string token)
        {
            try
            {
                var pair = Encoding.UTF8.GetString(Convert.FromBase64String(token ?? string.Empty)).Split(':', 2);
                return pair.Length == 2 ? Accounts.FirstOrDefault(a => a.Pid == pair[0] && a.Password == pair[1]) : null;
            }
            catch (FormatException)
            {
                return null;
            }
        }

        // The server keeps pid and device_id (the password) itself; everything else sent in info is taken.
        static void Merge(BackendAccount account, JsonObject info)
        {
            foreach (var field in info)
            {
                if (field.Key != "pid" && field.Key != "device_id")
                {
                    account.Info[field.Key] = field.Value?.DeepClone();
                }
            }
        }

        static JsonObject Ok(JsonNode data)
        {
            var reply = new JsonObject { ["result"] = "ok" };
            if (data != null)
            {
                reply["data"] = data;
            }
            return reply;
        }

        static JsonObject Error(int code)
        {
            return new JsonObject { ["result"] = "error", ["code"] = code };
        }

        static JsonObject ParseObject(string text)
        {
            try
            {
                return string.IsNullOrWhiteSpace(text) ? null : JsonNode.Parse(text, null, readOptions) as JsonObject;
            }
            catch (JsonException)
            {
                return null;
            }
        }

        // A JSON string as is, any other value as its JSON text (true, 12); null for a missing value.
        internal static string Str(JsonNode node)
        {
            if (node == null)
            {
                return null;
            }
            return node.GetValueKind() == JsonValueKind.String ? node.GetValue<string>() : node.ToJsonString();
        }

        // A JSON number, or a string holding one; 0 otherwise.
        static double Num(JsonNode node)
        {
            double value;
            return double.TryParse(Str(node), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : 0;
        }

        static byte[] Zip(byte[] bytes)
        {
            var output = new MemoryStream();
            using (var archive = new ZipArchive(output, ZipArchiveMode.Create, true))
            using (var entry = archive.CreateEntry("data").Open())
            {
                entry.Write(bytes, 0, bytes.Length);
            }
            return output.ToArray();
        }

        static byte[] Unzip(byte[] bytes)
        {
            using (var archive = new ZipArchive(new MemoryStream(bytes), ZipArchiveMode.Read))
            using (var entry = archive.Entries[0].Open())
            {
                var output = new MemoryStream();
                entry.CopyTo(output);
                return output.ToArray();
            }
        }
    }
}
