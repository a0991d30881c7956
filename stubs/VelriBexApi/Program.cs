// Stand-in for the VelriBex volunteer API server (no such server can be had here).
// ASP.NET Core minimal API; state in memory, seeded at start from seed.json beside the program;
// only the sign-ins are kept, in sessions.json beside it, so a second start of the app stays signed in.
// Start: dotnet run --project stubs/VelriBexApi -- --urls http://127.0.0.1:5081
// Serves <base>/volunteer_app/<name> (the app's URLs with VELRIBEX_API in place of Constants.VelriBexApi)
// and the same under /mobile_app_api/volunteer_app/<name>. Bodies are form fields; headers
// volunteerToken, organization_id, shift_id; replies are JSON with success (1 or 0) and reason.
using System.Globalization;
using System.Security.Cryptography;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;

CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
var builder = WebApplication.CreateBuilder(args);
if (string.IsNullOrEmpty(builder.Configuration["urls"])) builder.WebHost.UseUrls("http://127.0.0.1:5081");
builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
var app = builder.Build();

var seed = JsonSerializer.Deserialize<Seed>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json")),
    new JsonSerializerOptions { PropertyNameCaseInsensitive = true })!;
var orgs = seed.Organizations;
var volunteers = seed.Volunteers;
var shifts = seed.Shifts;
foreach (var s in shifts) { s.From = At(s.Start)!.Value; s.To = At(s.End)!.Value; }
var jobs = shifts.Select(s => (s.Organization, s.Event, s.Job)).Distinct().ToList();
var signUps = seed.Signups.Select(u => new SignUp(volunteers.First(v => Same(v.Email, u.Volunteer)), shifts.First(s => s.Id == u.Shift))
    { CheckIn = At(u.Checkin), CheckOut = At(u.Checkout) }).ToList();
var codes = new Dictionary<Volunteer, string>();
// Sign-ins outlive a restart, as a real server's sessions do; the rest of the state starts anew.
var sessionsFile = Path.Combine(AppContext.BaseDirectory, "sessions.json");
var tokens = (File.Exists(sessionsFile) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(sessionsFile))! : [])
    .Where(t => Find(t.Value) != null).ToDictionary(t => t.Key, t => Find(t.Value)!);
var messages = new List<(Volunteer From, Shift About, string Text, DateTime At)>();
var json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
var gate = new object();

Api("POST", "sendcode", (r, f) =>
{
    var v = Find(f["email"].ToString()) ?? throw new Refused("No volunteer with this e-mail address.");
    codes[v] = RandomNumberGenerator.GetInt32(0, 1_000_000).ToString("D6");
    // The code is only written to the console, although the reply says it was e-mailed; the app's
    // own screen asks the volunteer to check their e-mail for it.
    Console.WriteLine($"code for {v.Email}: {codes[v]}");
    Console.Out.Flush();
    return Ok("A code was sent to your e-mail address.");
});

Api("POST", "authorize", (r, f) =>
{
    var v = Find(f["email"].ToString()) ?? throw new Refused("No volunteer with this e-mail address.");
    if (!codes.TryGetValue(v, out var code) || code != f["code"].ToString().Trim()) throw new Refused("Wrong code.");
    codes.Remove(v);
    var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(16));
    tokens[token] = v;
    File.WriteAllText(sessionsFile, JsonSerializer.Serialize(tokens.ToDictionary(t => t.Key, t => t.Value.Email)));
    return Ok("Signed in.", ("token", token), ("organizations", OrgsOf(v)));
});

Api("GET", "profile", (r, f) =>
{
    var v = Who(r);
    return Ok("Profile loaded.", ("email", v.Email), ("firstName", v.FirstName), ("lastName", v.LastName),
        ("zipCode", v.ZipCode), ("mobileNumber", v.MobileNumber));
});

Api("POST", "profile", (r, f) =>
{
    var v = Who(r);
    string Field(string name) => f[name].ToString().Trim();
    foreach (var (name, label) in new[] { ("email", "E-mail"), ("firstName", "First name"), ("lastName", "Last name"), ("mobileNumber", "Mobile number") })
        if (Field(name) == "") throw new Refused($"{label} is required.");
    if (Find(Field("email")) is { } other && other != v) throw new Refused("This e-mail address is already in use.");
    (v.Email, v.FirstName, v.LastName, v.ZipCode, v.MobileNumber) =
        (Field("email"), Field("firstName"), Field("lastName"), Field("zipCode"), Field("mobileNumber"));
    return Ok("Profile updated.");
});

Api("GET", "get_organizations", (r, f) => Ok("Organizations loaded.", ("organizations", OrgsOf(Who(r)))));

Api("GET", "shifts", (r, f) =>
{
    var (v, o) = InOrg(r);
    Shift? only = null;
    if (r.Headers["shift_id"].ToString() != "")
        only = OnShift(r).U?.S ?? throw new Refused("You are not signed up for this shift.");
    var data = new Dictionary<string, Dictionary<string, Dictionary<string, object>>>();
    foreach (var u in signUps.Where(u => u.V == v && u.S.Organization == o.Id && (only == null || u.S == only)).OrderBy(u => u.S.From))
    {
        var s = u.S;
        if (!data.TryGetValue(s.Event, out var ev)) data[s.Event] = ev = new();
        if (!ev.TryGetValue(s.Job, out var job))
            ev[s.Job] = job = new() { ["description"] = s.Description, ["shifts"] = new Dictionary<string, object>() };
        ((Dictionary<string, object>)job["shifts"])[s.Id.ToString()] = new Dictionary<string, object>
        {
            ["shift_date_time"] = $"{s.From:yyyy-MM-dd HH:mm} - {s.To:yyyy-MM-dd HH:mm}",
            ["shift_description"] = s.Description,
            ["shift_checkin"] = $"{u.CheckIn:yyyy-MM-dd HH:mm}",
            ["shift_checkout"] = $"{u.CheckOut:yyyy-MM-dd HH:mm}",
            ["shift_type"] = s.ShiftType,
        };
    }
    return Ok("Shifts loaded.", ("data", data));
});

Api("GET", "available_shifts", (r, f) =>
{
    var (v, o) = InOrg(r);
    var open = shifts.Where(s => s.Organization == o.Id && s.To > DateTime.Now && !signUps.Any(u => u.V == v && u.S == s)).OrderBy(s => s.From);
    return Ok("Shifts loaded.", ("data", open.Select(s => new Dictionary<string, object>
    {
        ["job_id"] = (jobs.IndexOf((s.Organization, s.Event, s.Job)) + 1).ToString(),
        ["event_name"] = s.Event,
        ["job_name"] = s.Job,
        ["job_password"] = "",
        ["shift_timing"] = $"{s.From:HH:mm} - {s.To:HH:mm}",
        ["job_description"] = s.Description,
        ["shift_id"] = s.Id.ToString(),
        ["shift_password"] = "",
        ["checked"] = "0",
        ["disabled"] = Free(s) > 0 ? "0" : "1",
        ["location_name"] = s.Location,
        ["spots"] = Free(s),
        ["start_date"] = $"{s.From:yyyy-MM-dd}",
        ["start_date_time_array"] = Parts(s.From),
        ["end_date_time_array"] = Parts(s.To),
        ["shift_type"] = s.ShiftType,
    }).ToList()));
});

Api("POST", "add_shift", (r, f) =>
{
    var (v, s, u) = OnShift(r);
    if (u != null) throw new Refused("You are already signed up for this shift.");
    if (s.To <= DateTime.Now) throw new Refused("This shift is over.");
    if (Free(s) <= 0) throw new Refused("No spot left on this shift.");
    signUps.Add(new SignUp(v, s));
    return Ok("Shift added.", ("shift_id", s.Id.ToString()));
});

Api("POST", "cancel", (r, f) =>
{
    var u = OnShift(r).U ?? throw new Refused("You are not signed up for this shift.");
    if (u.CheckIn != null) throw new Refused("A shift cannot be cancelled after check-in.");
    signUps.Remove(u);
    return Ok("Shift cancelled.");
});

Api("POST", "checkin", (r, f) =>
{
    var u = OnShift(r).U ?? throw new Refused("You are not signed up for this shift.");
    if (u.CheckIn != null) throw new Refused("You are already checked in.");
    u.CheckIn = DateTime.Now;
    return Ok("Checked in.", ("shift_id", u.S.Id.ToString()));
});

Api("POST", "checkout", (r, f) =>
{
    var u = OnShift(r).U ?? throw new Refused("You are not signed up for this shift.");
    if (u.CheckIn == null) throw new Refused("Check in before checking out.");
    if (u.CheckOut != null) throw new Refused("You are already checked out.");
    u.CheckOut = DateTime.Now;
    return Ok("Checked out.");
});

Api("POST", "message", (r, f) =>
{
    var u = OnShift(r).U ?? throw new Refused("You are not signed up for this shift.");
    var text = f["message"].ToString().Trim();
    if (text == "") throw new Refused("The message is empty.");
    messages.Add((u.V, u.S, text, DateTime.Now));
    return Ok("Message sent.");
});

app.Run();

// Maps one endpoint under both prefixes; a Refused exception becomes success 0 with its reason.
void Api(string method, string name, Func<HttpRequest, IFormCollection, Dictionary<string, object?>> handle)
{
    foreach (var prefix in new[] { "/volunteer_app/", "/mobile_app_api/volunteer_app/" })
        app.MapMethods(prefix + name, [method], async (HttpRequest r) =>
        {
            var form = r.HasFormContentType ? await r.ReadFormAsync() : FormCollection.Empty;
            lock (gate)
            {
                try { return Results.Json(handle(r, form), json); }
                catch (Refused e) { return Results.Json(new Dictionary<string, object?> { ["success"] = 0, ["reason"] = e.Message }, json); }
            }
        });
}

Dictionary<string, object?> Ok(string reason, params (string Key, object? Value)[] more)
{
    var reply = new Dictionary<string, object?> { ["success"] = 1, ["reason"] = reason };
    foreach (var (key, value) in more) reply[key] = value;
    return reply;
}

Volunteer? Find(string email) => volunteers.FirstOrDefault(v => Same(v.Email, email));

Volunteer Who(HttpRequest r)
{
    var token = r.Headers["volunteerToken"].ToString();
    if (token == "") throw new Refused("Please sign in: no volunteer token.");
    return tokens.TryGetValue(token, out var v) ? v : throw new Refused("Please sign in again: the token is not valid.");
}

(Volunteer V, Org O) InOrg(HttpRequest r)
{
    var v = Who(r);
    var o = int.TryParse(r.Headers["organization_id"].ToString(), out var id) ? orgs.FirstOrDefault(x => x.Id == id) : null;
    if (o == null) throw new Refused("Unknown organization.");
    if (!v.Organizations.Contains(o.Id)) throw new Refused("You do not volunteer for this organization.");
    return (v, o);
}

(Volunteer V, Shift S, SignUp? U) OnShift(HttpRequest r)
{
    var (v, o) = InOrg(r);
    var s = int.TryParse(r.Headers["shift_id"].ToString(), out var id) ? shifts.FirstOrDefault(x => x.Id == id && x.Organization == o.Id) : null;
    if (s == null) throw new Refused("Unknown shift.");
    return (v, s, signUps.FirstOrDefault(u => u.V == v && u.S == s));
}

List<object> OrgsOf(Volunteer v) => orgs.Where(o => v.Organizations.Contains(o.Id))
    .Select(o => (object)new Dictionary<string, object>
    {
        ["id"] = o.Id, ["name"] = o.Name, ["logo"] = o.Logo,
        ["settings"] = new Dictionary<string, object> { ["display_event_name"] = o.DisplayEventName },
    }).ToList();

int Free(Shift s) => s.Spots - signUps.Count(u => u.S == s);

static Dictionary<string, string> Parts(DateTime d) => new()
{
    ["year"] = $"{d:yyyy}", ["month"] = $"{d:MM}", ["day"] = $"{d:dd}", ["hour"] = $"{d:HH}", ["minute"] = $"{d:mm}",
};

static bool Same(string a, string b) => string.Equals(a.Trim(), b.Trim(), StringComparison.OrdinalIgnoreCase);

// "DAYS HH:mm": DAYS counted from today, so the seed never goes stale.
static DateTime? At(string? s)
{
    if (string.IsNullOrWhiteSpace(s)) return null;
    var parts = s.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    return DateTime.Today.AddDays(int.Parse(parts[0])) + TimeSpan.Parse(parts[1]);
}

class Refused(string reason) : Exception(reason);

class Seed
{
    public List<Org> Organizations { get; set; } = [];
    public List<Volunteer> Volunteers { get; set; } = [];
    public List<Shift> Shifts { get; set; } = [];
    public List<SeedSignUp> Signups { get; set; } = [];
}

class Org
{
    public int Id { get; set; }
    public string Name { get; set; } = "";
    public string Logo { get; set; } = "";
    [JsonPropertyName("display_event_name")] public int DisplayEventName { get; set; }
}

class Volunteer
{
    public string Email { get; set; } = "";
    public string FirstName { get; set; } = "";
    public string LastName { get; set; } = "";
    public string ZipCode { get; set; } = "";
    public string MobileNumber { get; set; } = "";
    public List<int> Organizations { get; set; } = [];
}

class Shift
{
    public int Id { get; set; }
    public int Organization { get; set; }
    public string Event { get; set; } = "";
    public string Job { get; set; } = "";
    public string Description { get; set; } = "";
    public string Location { get; set; } = "";
    public int Spots { get; set; }
    [JsonPropertyName("shift_type")] public string ShiftType { get; set; } = "0";
    public string Start { get; set; } = "";
    public string End { get; set; } = "";
    [JsonIgnore] public DateTime From { get; set; }
    [JsonIgnore] public DateTime To { get; set; }
}

class SeedSignUp
{
    public string Volunteer { get; set; } = "";
    public int Shift { get; set; }
    public string? Checkin { get; set; }
    public string? Checkout { get; set; }
}

class SignUp(Volunteer v, Shift s)
{
    public Volunteer V { get; } = v;
    public Shift S { get; } = s;
    public DateTime? CheckIn { get; set; }
    public DateTime? CheckOut { get; set; }
}
