// Stand-in for the HR server's web API, for this machine only: the endpoints the program calls,
// each working on what it is sent. It starts from a seed file (login users, devices with the
// client MAC they belong to, stored users with their templates; --Seed=<file>, default seed.json
// beside it) and keeps everything in memory while it runs. Start it with
// "--urls http://127.0.0.1:5080". GET /stub/logs and /stub/photos show what it stored.
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

var builder = WebApplication.CreateBuilder(args);
builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.PropertyNamingPolicy = null);
var app = builder.Build();

var seed = JsonNode.Parse(File.ReadAllText(app.Configuration["Seed"] ?? Path.Combine(AppContext.BaseDirectory, "seed.json")))!;
var logins = seed["Logins"]!.AsArray();
var devices = seed["Devices"]!.AsArray();
var users = seed["Users"]!.AsArray().Select(u => u!.AsObject()).ToList();
var logs = new List<JsonObject>();
var photos = new List<JsonObject>();
// Tokens are signed with the seed's TokenSecret, so one issued before a restart still holds.
var secret = Encoding.UTF8.GetBytes(seed["TokenSecret"]!.GetValue<string>());
string Sign(string data) => Convert.ToHexString(HMACSHA256.HashData(secret, Encoding.UTF8.GetBytes(data)));
var gate = new object();
const string Base = "/api/DeviceIntegration/";

static IResult Answer(string statusType, string message, object? value = null) =>
    Results.Json(new { StatusType = statusType, Message = message, Object = value, Title = "", StatusCode = 0 });

static string Text(JsonNode? node) => node is JsonValue v && v.TryGetValue(out string? s) ? s : node?.ToJsonString() ?? "";

// Every endpoint but ApiLogin answers only a request with a token that ApiLogin issued.
app.Use(async (context, next) =>
{
    string path = context.Request.Path.Value ?? "";
    string[] token = context.Request.Query["AccessToken"].ToString().Split('.');
    bool known = token.Length == 2 && token[1] == Sign(token[0]);
    if (path.StartsWith(Base) && !path.EndsWith("/ApiLogin") && !known)
        await Answer("error", "Invalid or expired access token.").ExecuteAsync(context);
    else
        await next();
});

app.MapPost(Base + "ApiLogin", (JsonObject login) =>
{
    bool valid = logins.Any(l => Text(l!["User"]) == Text(login["User"]) && Text(l!["Pass"]) == Text(login["Pass"]));
    if (!valid)
        return Results.Json(new { Status = 0, Message = "Invalid user name or password.", Data = (object?)null });
    string issued = Guid.NewGuid().ToString("N");
    return Results.Json(new { Status = 1, Message = "Login successful.", Data = new { Token = $"{issued}.{Sign(issued)}" } });
});

app.MapGet(Base + "GetDeviceList", (string? ClientMac) =>
    Answer("success", "", devices.Where(d => Text(d!["ClientMac"]) == ClientMac)
        .Select(d => new { DeviceId = (int)d!["DeviceId"]!, DeviceName = Text(d["DeviceName"]) })));

app.MapGet(Base + "GetDeviceInfo", (int DeviceID) =>
{
    var device = devices.FirstOrDefault(d => (int)d!["DeviceId"]! == DeviceID);
    return device == null ? Answer("error", $"Device not found for ID {DeviceID}.") : Answer("success", "", device);
});

// DeviceID 0 = all devices, AttendanceCode -1 = all, BioType "" = all. Without IsIncludeTempData
// the templates are left out (a card row keeps its card number).
app.MapGet(Base + "GetDeviceUserListFromDb", (int DeviceID, int AttendanceCode, string? BioType, bool IsIncludeTempData) =>
{
    lock (gate)
    {
        var rows = users
            .Where(u => DeviceID == 0 || (int)u["DeviceId"]! == DeviceID)
            .Where(u => AttendanceCode == -1 || Text(u["EnrollNumber"]) == AttendanceCode.ToString())
            .Where(u => string.IsNullOrEmpty(BioType) || Text(u["BioType"]) == BioType)
            .Select(u => u.DeepClone().AsObject())
            .ToList();
        if (!IsIncludeTempData)
            rows.Where(u => Text(u["BioType"]) != "Card").ToList().ForEach(u => u["TmpData"] = null);
        return Answer("success", $"{rows.Count} users.", rows);
    }
});

app.MapPost(Base + "GetDeviceUserTemplateOnlyListByBioID", (List<int> bioIds) =>
{
    lock (gate)
        return Answer("success", "", users.Where(u => bioIds.Contains((int)u["EmployeeBioId"]!) && Text(u["BioType"]) != "Card")
            .Select(u => new { EmployeeBioId = (int)u["EmployeeBioId"]!, BioType = Text(u["BioType"]), FingerIndex = (int)u["FingerIndex"]!, iFlag = (int)u["iFlag"]!, TmpData = Text(u["TmpData"]) }));
});

// A user's row is the same when the device, enroll number, bio type and finger index are.
app.MapPost(Base + "PushUsersToServer", (int DeviceID, JsonArray pushed) =>
{
    lock (gate)
    {
        foreach (var row in pushed.Select(p => p!.AsObject()))
        {
            var same = users.FirstOrDefault(u => (int)u["DeviceId"]! == DeviceID && Text(u["EnrollNumber"]) == Text(row["EnrollNumber"])
                && Text(u["BioType"]) == Text(row["BioType"]) && (int)u["FingerIndex"]! == (int)row["FingerIndex"]!);
            var stored = row.DeepClone().AsObject();
            stored["DeviceId"] = DeviceID;
            stored["EmployeeBioId"] = same != null ? (int)same["EmployeeBioId"]! : users.Select(u => (int)u["EmployeeBioId"]!).DefaultIfEmpty(0).Max() + 1;
            if (same != null)
                users.Remove(same);
            users.Add(stored);
        }
        return Answer("success", $"{pushed.Count} users saved.");
    }
});

app.MapPost(Base + "PushUserPhotoToServer", async (int DeviceID, HttpRequest request) =>
{
    var form = await request.ReadFormAsync();
    if (form.Files.Count == 0)
        return Answer("error", "No photo was sent.");
    foreach (var file in form.Files)
    {
        using var stream = new MemoryStream();
        await file.CopyToAsync(stream);
        lock (gate) photos.Add(new JsonObject { ["DeviceId"] = DeviceID, ["FileName"] = file.FileName, ["Size"] = stream.Length });
    }
    return Answer("success", $"{form.Files.Count} photos saved: {string.Join(", ", form.Files.Select(f => f.FileName))}.");
});

app.MapPost(Base + "LogDownload", (int DeviceID, bool isRealTimeLog, JsonArray sent) =>
{
    lock (gate)
    {
        foreach (var log in sent.Select(l => l!.DeepClone().AsObject()))
        {
            log["isRealTimeLog"] = isRealTimeLog;
            logs.Add(log);
        }
        return Answer("success", $"{sent.Count} logs saved.");
    }
});

app.MapGet(Base + "GetLatestDeviceRawLogDate", (int DeviceID) =>
{
    lock (gate)
    {
        var latest = logs.Where(l => (int)l["DeviceID"]! == DeviceID)
            .Select(l => DateTime.ParseExact($"{Text(l["LogDate"])} {Text(l["LogTime"])}", "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture))
            .DefaultIfEmpty().Max();
        return latest == default ? Answer("success", "No logs.") : Answer("success", "", latest);
    }
});

app.MapGet("/stub/logs", () => { lock (gate) return Results.Json(logs.ToList()); });
app.MapGet("/stub/photos", () => { lock (gate) return Results.Json(photos.ToList()); });

app.Run();
