// Replacement of the server's whitelist and moderation web API, which the plugin's src/Api.cs calls at
// http://localhost:3333. It answers exactly those five calls:
//   POST /db/log/insert      a DbLog {p,i,a,c,r}: kept under "logs" and printed, one line each
//   POST /db/whitelist/new   a DbWhitelistNew {pid,cid,steamid,charName}: that character authorised
//                            (isnew false, steamid set)
//   GET  /db/whitelist/      the whitelist (DbWhitelist[])
//   GET  /db/groups/         the groups (DbGroup[])
//   GET  /db/recipes         the recipes (DbRecipe[])
// Its state is one JSON file, {"whitelist":[...],"groups":[...],"recipes":[...],"logs":[...]}, read at the
// start and written back on each change. Property names are those of the plugin's Db* classes.
// Usage: WhitelistApi <state.json> [port]   (port 3333 if not given)
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;

/// <summary>
/// Answers the plugin's calls with HttpListener, one request at a time: Main reads the state file,
/// Handle picks the answer from method and path with trailing slashes trimmed, and Save writes the
/// whole state to a .tmp file and moves it over the old one before the reply goes out. A body that
/// is empty, null or not JSON gives 400 with the message, and any other route gives 404. A new
/// whitelist call takes the first entry whose name matches ignoring case, where a pid or cid of 0
/// matches any.
/// </summary>
internal static class Program
{
    private static readonly JsonSerializerOptions Json = new() { WriteIndented = true };
    private static readonly JsonSerializerOptions Line = new();

    private static int Main(string[] args)
    {
        if (args.Length < 1)
        {
            Console.Error.WriteLine("usage: WhitelistApi <state.json> [port]");
            return 2;
        }
        string file = args[0];
        int port = args.Length > 1 ? int.Parse(args[1]) : 3333;
        State state = JsonSerializer.Deserialize<State>(File.ReadAllText(file), Json) ?? new State();

        using HttpListener listener = new();
        listener.Prefixes.Add($"http://localhost:{port}/");
        listener.Start();
        Console.WriteLine($"whitelist api on http://localhost:{port}/ with {file}");

        while (true)
        {
            HttpListenerContext ctx = listener.GetContext();
            int status = 200;
            object answer;
            try
            {
                answer = Handle(ctx.Request, state, file, ref status);
            }
            catch (JsonException e)
            {
                status = 400;
                answer = new { error = e.Message };
            }
            byte[] body = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(answer, Line));
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = "application/json";
            ctx.Response.ContentLength64 = body.Length;
            ctx.Response.OutputStream.Write(body);
            ctx.Response.Close();
        }
    }

    private static object Handle(HttpListenerRequest req, State state, string file, ref int status)
    {
        string path = req.Url.AbsolutePath.TrimEnd('/');
        string route = req.HttpMethod + " " + path;
        if (req.HttpMethod == "GET")
        {
            Console.WriteLine(route);
        }
        switch (route)
        {
            case "GET /db/whitelist":
                return state.whitelist;
            case "GET /db/groups":
                return state.groups;
            case "GET /db/recipes":
                return state.recipes;
            case "POST /db/log/insert":
            {
                DbLog log = Read<DbLog>(req);
                state.logs.Add(log);
                Save(state, file);
                Console.WriteLine("log " + JsonSerializer.Serialize(log, Line));
                return log;
            }
            case "POST /db/whitelist/new":
            {
                DbWhitelistNew n = Read<DbWhitelistNew>(req);
                DbWhitelist entry = state.whitelist.FirstOrDefault(w =>
                    string.Equals(w.charactername, n.charName, StringComparison.OrdinalIgnoreCase)
                    && (n.pid == 0 || w.pid == n.pid)
                    && (n.cid == 0 || w.cid == n.cid));
                if (entry == null)
                {
                    status = 404;
                    return new { error = "no whitelist entry for " + n.charName };
                }
                entry.isnew = false;
                entry.steamid = n.steamid;
                Save(state, file);
                Console.WriteLine($"whitelist {entry.charactername} authorised for {n.steamid}");
                return entry;
            }
            default:
                status = 404;
                return new { error = "no such call: " + route };
        }
    }

    private static T Read<T>(HttpListenerRequest req)
    {
        using StreamReader reader = new(req.InputStream, Encoding.UTF8);
        return JsonSerializer.Deserialize<T>(reader.ReadToEnd(), Json)
            ?? throw new JsonException("empty body");
    }

    private static void Save(State state, string file)
    {
        string temp = file + ".tmp";
        File.WriteAllText(temp, JsonSerializer.Serialize(state, Json));
        File.Move(temp, file, true);
    }
}

// The shapes of the plugin's src/Db*.cs, with their property names.
internal class State
{
    public List<DbWhitelist> whitelist { get; set; } = new();
    public List<DbGroup> groups { get; set; } = new();
    public List<DbRecipe> recipes { get; set; } = new();
    public List<DbLog> logs { get; set; } = new();
}

internal class DbWhitelist
{
    public int pid { get; set; }
    public int cid { get; set; }
    public string steamid { get; set; }
    public string charactername { get; set; }
    public bool isnew { get; set; }
    public bool banned { get; set; }
    public bool permadeath { get; set; }
}

internal class DbWhitelistNew
{
    public int pid { get; set; }
    public int cid { get; set; }
    public string steamid { get; set; }
    public string charName { get; set; }
}

internal class DbGroup
{
    public int id { get; set; }
    public string charName { get; set; }
    public string groupName { get; set; }
    public bool deleted { get; set; }
}

internal class DbRecipe
{
    public int id { get; set; }
    public string recipeName { get; set; }
    public string groups { get; set; }
    public bool enabled { get; set; }
    public bool deleted { get; set; }
}

internal class DbLog
{
    public string p { get; set; }
    public string i { get; set; }
    public string a { get; set; }
    public string c { get; set; }
    public string r { get; set; }
}
