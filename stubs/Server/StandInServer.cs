// Stand-in of the API server, the device manager and the licence activation server the app talks to,
// served together on 127.0.0.1 (one port, routes at the root).
using System.Globalization;
using System.Security.Cryptography;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Server;

public static class StandInServer
{
    /// <summary>
    /// Builds and starts (without blocking) a stand-in server on 127.0.0.1. port 0 lets the system pick a
    /// free port: app.Urls then holds the real address. dataFile null = seed.json beside the program.
    /// The server's data (workers, companies, attendance logs, ...) is StandInServer.StoreOf(app).
    /// Stop it with app.StopAsync() / DisposeAsync().
    /// </summary>
    public static WebApplication Start(int port = 0, string dataFile = null, double tokenLifetimeSeconds = 3600)
    {
        var store = Store.Load(dataFile ?? Path.Combine(AppContext.BaseDirectory, "seed.json"));
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        builder.WebHost.UseUrls("http://127.0.0.1:" + port);
        builder.Services.AddSingleton(store);
        var app = builder.Build();
        Map(app, store, TimeSpan.FromSeconds(tokenLifetimeSeconds));
        app.StartAsync().GetAwaiter().GetResult();
        return app;
    }

    /// <summary>The data of a server made by Start.</summary>
    public static Store StoreOf(WebApplication app) => app.Services.GetRequiredService<Store>();

    static IResult Json(object body, int status = 200) => Results.Json(body, (JsonSerializerOptions)null, null, status);

    static object Result(string code, string message) => new { result = new { code, message } };

    static IResult Fail(string code, string message, int status = 400) => Json(Result(code, message), status);

    /// <summary>
    /// FACE-F0010 (API server error). The app shows the message from character 39 on, minus its last
    /// character, and reads the five characters after the first '-' (W0006 = no worker matches the face).
    /// </summary>
    static string ServerErrorMessage(string wcode, string detail) =>
        ("RENVIRIX-" + wcode + " : API server").PadRight(39) + detail + "\n";

    static async Task<T> Body<T>(HttpRequest request) where T : class
    {
        try { return await JsonSerializer.DeserializeAsync<T>(request.Body, Store.Json); }
        catch (JsonException) { return null; }
    }

    static bool Authorized(HttpRequest request, Store store)
    {
        string header = request.Headers.Authorization.ToString();
        if (!header.StartsWith("Bearer ")) return false;
        lock (store)
            return store.tokens.TryGetValue(header.Substring(7).Trim(), out var until) && until > DateTime.UtcNow;
    }

    // Request bodies (field names as the app's POST_*/PUT_* structs).
    class SignIn { public string username { get; set; } public string password { get; set; } }
    class WorkerForm
    {
        public int id { get; set; }
        public int company_id { get; set; }
        public string name { get; set; }
        public string email { get; set; }
        public string date_of_entry { get; set; }
        public string expired_health_check { get; set; }
        public string emergency_contact_number { get; set; }
        public string qualification { get; set; }
        public int currency_id { get; set; }
        public string face_auth_data { get; set; }
        public byte[] face { get; set; }
        public byte[] face_mask { get; set; }
        public float paid_per_date { get; set; }
        public bool status { get; set; }   // sent by PUT, never set by the app: ignored
    }
    class Attend { public byte[] face_image { get; set; } public int log_type { get; set; } }

    static object WorkerOut(Store s, Worker w) => new
    {
        w.id,
        company_name = s.CompanyName(w.company_id),
        worker_name = w.name,
        w.email,
        w.date_of_entry,
        w.expired_health_check,
        w.qualification,
        w.emergency_contact_number,
        currency_mark = s.CurrencyMark(w.currency_id),
        face = w.face ?? Array.Empty<byte>(),
        face_mask = w.face_mask ?? Array.Empty<byte>(),
        w.paid_per_date,
    };

    /// <summary>Checks a posted worker form against the store; null when it is acceptable.</summary>
    static IResult Check(Store s, WorkerForm f, int selfId)
    {
        if (string.IsNullOrWhiteSpace(f.name))
            return Fail("FACE-F0004", "The worker name is empty.");
        if (!s.companies.Any(c => c.id == f.company_id))
            return Fail("FACE-F0006", "There is no company with id " + f.company_id + ".");
        if (Store.ToUtcString(f.date_of_entry) == null)
            return Fail("FACE-F0005", "date_of_entry is missing or not a date: " + f.date_of_entry);
        if (Store.ToUtcString(f.expired_health_check) == null)
            return Fail("FACE-F0005", "expired_health_check is missing or not a date: " + f.expired_health_check);
        if ((f.face != null && f.face.Length > 0 && Store.Thumbnail(f.face) == null) ||
            (f.face_mask != null && f.face_mask.Length > 0 && Store.Thumbnail(f.face_mask) == null))
            return Fail("FACE-F0008", "The face image is not a JPEG or PNG picture.");
        if (s.workers.Any(w => w.id != selfId && w.company_id == f.company_id &&
                string.Equals(w.name.Trim(), f.name.Trim(), StringComparison.OrdinalIgnoreCase)))
            return Fail("RENVIRIX-W0008", "RENVIRIX-W0008 : a worker of this name is already registered in this company.");
        return null;
    }

    static void Fill(Worker w, WorkerForm f)
    {
        w.name = f.name.Trim();
        w.company_id = f.company_id;
        w.email = f.email ?? "";
        w.date_of_entry = Store.ToUtcString(f.date_of_entry);
        w.expired_health_check = Store.ToUtcString(f.expired_health_check);
        w.emergency_contact_number = f.emergency_contact_number ?? "";
        w.qualification = f.qualification ?? "";
        w.paid_per_date = f.paid_per_date;
        w.face = f.face ?? Array.Empty<byte>();
        w.face_mask = f.face_mask ?? Array.Empty<byte>();
    }

    static void Map(WebApplication app, Store s, TimeSpan tokenLifetime)
    {
        // Anything that goes wrong inside answers 500 with a result the app can read.
        app.Use(async (context, next) =>
        {
            try { await next(context); }
            catch (Exception e) when (!context.Response.HasStarted)
            {
                context.Response.StatusCode = 500;
                await context.Response.WriteAsJsonAsync(Result("FACE-F0010", ServerErrorMessage("W0000", e.Message)));
            }
        });
        // Every API route but sign-in (and the device manager's list) needs a live Bearer token.
        app.Use(async (context, next) =>
        {
            string path = context.Request.Path.Value ?? "";
            bool open = path == "/sign-in" || path == "/activations";
            if (!open && !Authorized(context.Request, s))
            {
                context.Response.StatusCode = 401;
                await context.Response.WriteAsync("Unauthorized: the token is missing or expired.");
                return;
            }
            await next(context);
        });

        // ---- API server ----
        app.MapPost("/sign-in", async (HttpRequest request) =>
        {
            var body = await Body<SignIn>(request);
            lock (s)
            {
                if (body == null || !s.admins.Any(a => a.username == body.username && a.password == body.password))
                    return Results.Text("Invalid username or password.\n", statusCode: 401);
                string token = Convert.ToHexString(RandomNumberGenerator.GetBytes(24)).ToLowerInvariant();
                DateTime until = DateTime.UtcNow + tokenLifetime;
                s.tokens[token] = until;
                return Json(new { code = 200, expire = until.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'", CultureInfo.InvariantCulture), token });
            }
        });

        app.MapGet("/company", () =>
        {
            lock (s)
                return Json(new
                {
                    result = new { code = "FACE-F0000", message = "OK" },
                    companylist = s.companies.Select(c => new { c.id, c.name, c.contents_of_work, c.required_qualify }).ToList(),
                });
        });

        app.MapPost("/company", async (HttpRequest request) =>
        {
            var body = await Body<Company>(request);
            lock (s)
            {
                if (body == null) return Fail("FACE-F0001", "The request body is not a company.");
                if (string.IsNullOrWhiteSpace(body.name)) return Fail("FACE-F0007", "The company name is empty.");
                if (s.companies.Any(c => string.Equals(c.name.Trim(), body.name.Trim(), StringComparison.OrdinalIgnoreCase)))
                    return Fail("FACE-F0007", "A company named " + body.name.Trim() + " already exists.");
                var company = new Company
                {
                    id = s.companies.Count == 0 ? 1 : s.companies.Max(c => c.id) + 1,
                    name = body.name.Trim(),
                    contents_of_work = body.contents_of_work ?? "",
                    required_qualify = body.required_qualify ?? "",
                };
                s.companies.Add(company);
                return Json(Result("FACE-F0000", "The company is registered."));
            }
        });

        app.MapGet("/worker", (HttpRequest request) =>
        {
            // type 0 (the selection list) and 1 (the search list) both list every worker.
            string type = request.Query["type"];
            if (type != "0" && type != "1") return Fail("FACE-F0005", "Unknown worker list type: " + type);
            lock (s)
                return Json(new { result = new { code = "FACE-F0000", message = "OK" }, workerlist = s.workers.Select(w => WorkerOut(s, w)).ToList() });
        });

        app.MapGet("/worker/{id}", (string id) =>
        {
            lock (s)
            {
                var w = int.TryParse(id, out int n) ? s.workers.FirstOrDefault(x => x.id == n) : null;
                if (w == null) return Fail("FACE-F0009", "There is no worker with id " + id + ".");
                return Json(new { result = new { code = "FACE-F0000", message = "OK" }, worker = WorkerOut(s, w) });
            }
        });

        app.MapPost("/worker", async (HttpRequest request) =>
        {
            var f = await Body<WorkerForm>(request);
            lock (s)
            {
                if (f == null) return Fail("FACE-F0001", "The request body is not a worker.");
                var bad = Check(s, f, 0);
                if (bad != null) return bad;
                var w = new Worker { id = s.workers.Count == 0 ? 1 : s.workers.Max(x => x.id) + 1, currency_id = f.currency_id, face_auth_data = f.face_auth_data ?? "" };
                Fill(w, f);
                s.workers.Add(w);
                return Json(Result("FACE-F0000", "The worker is registered."));
            }
        });

        app.MapPut("/worker", async (HttpRequest request) =>
        {
            var f = await Body<WorkerForm>(request);
            lock (s)
            {
                if (f == null) return Fail("FACE-F0001", "The request body is not a worker.");
                var w = s.workers.FirstOrDefault(x => x.id == f.id);
                if (w == null) return Fail("FACE-F0009", "There is no worker with id " + f.id + ".");
                var bad = Check(s, f, f.id);
                if (bad != null) return bad;
                Fill(w, f);
                return Json(Result("FACE-F0000", "The worker is updated."));
            }
        });

        app.MapPost("/log", async (HttpRequest request) =>
        {
            var body = await Body<Attend>(request);
            if (body == null) return Fail("FACE-F0001", "The request body is not an attendance.");
            if (body.log_type != 1 && body.log_type != 2) return Fail("FACE-F0005", "log_type must be 1 (entry) or 2 (exit).");
            var picture = Store.Thumbnail(body.face_image);
            if (picture == null) return Fail("FACE-F0008", "The face image is not a JPEG or PNG picture.");
            lock (s)
            {
                var w = s.Match(picture);
                if (w == null) return Fail("FACE-F0010", ServerErrorMessage("W0006", "No registered worker matches this face."));
                var log = new AttendanceLog
                {
                    id = s.logs.Count + 1,
                    worker_id = w.id,
                    log_type = body.log_type,
                    time_stamp = DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'", CultureInfo.InvariantCulture),
                    health = Store.Healthy(w),
                    schedule = Store.Scheduled(w),
                };
                s.logs.Add(log);
                return Json(new
                {
                    result = new { code = "FACE-F0000", message = "The attendance is recorded." },
                    worker_info = new
                    {
                        log.id,
                        log.worker_id,
                        log.time_stamp,
                        log.log_type,
                        worker_name = w.name,
                        company_name = s.CompanyName(w.company_id),
                        w.date_of_entry,
                        w.expired_health_check,
                        w.qualification,
                        w.emergency_contact_number,
                        w.paid_per_date,
                        currency_mark = s.CurrencyMark(w.currency_id),
                        log.schedule,
                        log.health,
                    },
                });
            }
        });

        // ---- device manager ----
        app.MapGet("/company/list", (HttpRequest request) =>
        {
            if (string.IsNullOrEmpty(request.Headers["x-api-key"].ToString()))
                return Json(new { statusCode = 403, message = "x-api-key is missing." }, 403);
            lock (s)
                return Json(new { statusCode = 200, body = s.regions });
        });

        // ---- licence server: never activates ----
        app.MapPost("/activations", () =>
            Json(new { message = "The licence could not be activated: this licence server never accepts an activation.", code = "ACTIVATION_REFUSED" }, 403));
    }
}
