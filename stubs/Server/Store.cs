// Stand-in of the servers' data: the in-memory records of the API server, device manager and licence
// server stand-ins, seeded from a JSON file (seed.json). Field names are those of the seed file and the wire.
using System.Globalization;
using System.Text.Json;
using SkiaSharp;

namespace Server;

public class Admin { public string username { get; set; } public string password { get; set; } }

public class Currency { public int id { get; set; } public string mark { get; set; } }

public class Company
{
    public int id { get; set; }
    public string name { get; set; }
    public string contents_of_work { get; set; }
    public string required_qualify { get; set; }
}

public class Worker
{
    public int id { get; set; }
    public int company_id { get; set; }
    public string name { get; set; }
    public string email { get; set; }
    public string date_of_entry { get; set; }          // kept as UTC "yyyy-MM-ddTHH:mm:ss.fffZ"
    public string expired_health_check { get; set; }   // kept as UTC "yyyy-MM-ddTHH:mm:ss.fffZ"
    public string emergency_contact_number { get; set; }
    public string qualification { get; set; }
    public int currency_id { get; set; }
    public float paid_per_date { get; set; }
    public string face_auth_data { get; set; }
    public byte[] face { get; set; }                   // JPEG (base64 in JSON); null or empty = no face
    public byte[] face_mask { get; set; }
    public List<DayOfWeek> work_days { get; set; }     // e.g. ["Monday","Friday"]; none listed = every day
}

public class Region
{
    public int id { get; set; }
    public string name { get; set; }
    public string description { get; set; }
    public string api_url { get; set; }
    public string license_key { get; set; }
    public string product_id { get; set; }
    public string region { get; set; }
    public string created_at { get; set; }
}

/// <summary>One attendance post that matched a worker (health and schedule as answered).</summary>
public class AttendanceLog
{
    public int id { get; set; }
    public int worker_id { get; set; }
    public int log_type { get; set; }
    public string time_stamp { get; set; }
    public bool health { get; set; }
    public bool schedule { get; set; }
}

/// <summary>
/// All the data of one running stand-in server. Handlers lock the Store object itself; tests reading
/// or changing it while the server runs should do the same.
/// </summary>
public class Store
{
    public List<Admin> admins { get; set; } = new();
    public List<Currency> currencies { get; set; } = new();
    public List<Company> companies { get; set; } = new();
    public List<Worker> workers { get; set; } = new();
    public List<Region> regions { get; set; } = new();
    public List<AttendanceLog> logs { get; set; } = new();
    /// <summary>Live tokens and when each expires (UTC).</summary>
    public Dictionary<string, DateTime> tokens { get; set; } = new();

    public static readonly JsonSerializerOptions Json = new JsonSerializerOptions
    {
        PropertyNameCaseInsensitive = true,
        Converters = { new System.Text.Json.Serialization.JsonStringEnumConverter() },
    };

    public static Store Load(string path)
    {
        var store = JsonSerializer.Deserialize<Store>(File.ReadAllText(path), Json);
        foreach (var w in store.workers)
        {
            w.date_of_entry = ToUtcString(w.date_of_entry);
            w.expired_health_check = ToUtcString(w.expired_health_check);
        }
        store.logs ??= new();
        store.tokens = new();
        return store;
    }

    /// <summary>Parses a date as the app sends it ("2024-03-07T23:59:59+09:00") or a plain date (UTC); null if unreadable.</summary>
    public static string ToUtcString(string text)
    {
        if (string.IsNullOrWhiteSpace(text)) return null;
        if (!DateTimeOffset.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out var d)) return null;
        return d.UtcDateTime.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'", CultureInfo.InvariantCulture);
    }

    public string CompanyName(int id) => companies.FirstOrDefault(c => c.id == id)?.name ?? "";
    public string CurrencyMark(int id) => currencies.FirstOrDefault(c => c.id == id)?.mark ?? "";

    /// <summary>Health check date not past.</summary>
    public static bool Healthy(Worker w) =>
        w.expired_health_check != null && DateTime.Parse(w.expired_health_check, CultureInfo.InvariantCulture,
            DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal) >= DateTime.UtcNow;

    /// <summary>Today (server's local date) is one of the worker's work days; every day when none listed.</summary>
    public static bool Scheduled(Worker w) =>
        w.work_days == null || w.work_days.Count == 0 || w.work_days.Contains(DateTime.Now.DayOfWeek);

    // ---- faces ----
    const int Side = 32;

    /// <summary>
    /// Largest mean absolute difference (0..255 per RGB channel, after scaling both pictures to 32 x 32)
    /// at which two faces count as the same: JPEG re-encodings of the same face differ by about 1-3, a
    /// similar drawing shifted by 3 pixels with other skin tones by about 10, different pictures by tens.
    /// </summary>
    public static double MatchThreshold = 8;

    /// <summary>The picture decoded and scaled to 32 x 32 RGBA; null when the bytes are not a picture.</summary>
    public static byte[] Thumbnail(byte[] encoded)
    {
        if (encoded == null || encoded.Length == 0) return null;
        using var codec = SKCodec.Create(new SKMemoryStream(encoded));
        if (codec == null) return null;
        using var bitmap = SKBitmap.Decode(codec);
        if (bitmap == null) return null;
        using var small = bitmap.Resize(new SKImageInfo(Side, Side, SKColorType.Rgba8888, SKAlphaType.Unpremul),
            new SKSamplingOptions(SKFilterMode.Linear, SKMipmapMode.Linear));
        return small?.Bytes;
    }

    public static double Difference(byte[] a, byte[] b)
    {
        long sum = 0;
        for (int i = 0; i < a.Length; i += 4)
            sum += Math.Abs(a[i] - b[i]) + Math.Abs(a[i + 1] - b[i + 1]) + Math.Abs(a[i + 2] - b[i + 2]);
        return sum / (a.Length / 4 * 3.0);
    }

    /// <summary>The worker whose stored face (or masked face) is closest to the picture, if under the threshold.</summary>
    public Worker Match(byte[] picture)
    {
        Worker best = null;
        double bestDiff = double.MaxValue;
        foreach (var w in workers)
            foreach (var stored in new[] { w.face, w.face_mask })
            {
                var t = Thumbnail(stored);
                if (t == null) continue;
                double d = Difference(picture, t);
                if (d < bestDiff) { bestDiff = d; best = w; }
            }
        return bestDiff <= MatchThreshold ? best : null;
    }
}
