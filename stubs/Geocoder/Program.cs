// Replacement for the reverse-geocoding web service the app calls
// (GET /maps/api/geocode/json?latlng=LAT,LNG&language=en&key=..., read in GPSManager.GetCountry and
// JsonParser.GetText). The real service can't be had here, so this answers in that API's JSON shape,
// finding the country from a table of bounding boxes. It is coarse: near borders, and in countries
// that are not in the table (Belgium, Switzerland, Canada, Mexico, ...), a point can get a
// neighbouring listed country. Usage: dotnet run -- [port]   (default 8090, bound to 127.0.0.1 only)
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text.Json;
using System.Threading.Tasks;

static class Program
{
    record Box(double LatMin, double LatMax, double LngMin, double LngMax, string Code, string Name);

    // First match wins. Countries have several boxes; the small boxes at the top carve border
    // areas out of the big boxes further down (e.g. Nice before Italy, Cologne before France).
    static readonly Box[] Boxes =
    {
        new(41.33, 43.03,   8.53,   9.57, "FR", "France"),         // Corsica
        new(43.48, 44.15,   6.60,   7.53, "FR", "France"),         // Nice, Monaco border area
        new(43.60, 47.10,   6.95,  13.50, "IT", "Italy"),          // north: Turin, Milan, Venice
        new(45.60, 46.70,  13.50,  13.92, "IT", "Italy"),          // Trieste
        new(41.90, 43.80,   9.60,  14.80, "IT", "Italy"),          // centre: Rome, Florence, Ancona
        new(37.50, 41.90,   8.10,  18.55, "IT", "Italy"),          // south, Sardinia, north Sicily
        new(36.60, 37.50,  12.40,  15.70, "IT", "Italy"),          // south Sicily
        new(42.00, 43.05,  -1.80,  -0.70, "ES", "Spain"),          // Navarre (Pamplona)
        new(42.00, 42.70,  -0.70,   1.40, "ES", "Spain"),          // Aragon, Catalan Pyrenees
        new(49.90, 51.10,  -6.50,   1.00, "GB", "United Kingdom"), // south England, not Dieppe
        new(49.20, 49.50,   6.40,   8.30, "DE", "Germany"),        // Saarland
        new(47.55, 49.20,   7.80,   8.30, "DE", "Germany"),        // Baden, east of the Rhine
        new(49.50, 55.06,   5.87,  15.04, "DE", "Germany"),        // north: Cologne, Berlin
        new(46.00, 51.10,  -4.80,   8.25, "FR", "France"),         // north: Paris, Strasbourg
        new(42.30, 46.00,  -1.80,   7.70, "FR", "France"),         // south: Lyon, Toulouse
        new(47.27, 55.06,   5.87,  15.04, "DE", "Germany"),        // south: Munich, Stuttgart
        new(36.95, 41.90,  -9.50,  -7.00, "PT", "Portugal"),       // keeps Lisbon, Porto out of ES
        new(36.00, 37.50,  -7.50,  -1.60, "ES", "Spain"),          // Andalusia, not Algeria
        new(37.50, 43.80,  -9.30,   4.35, "ES", "Spain"),          // mainland and Balearics
        new(51.10, 54.00,  -5.40,   1.77, "GB", "United Kingdom"), // not Dublin
        new(54.00, 61.00,  -8.20,   1.77, "GB", "United Kingdom"), // north, Northern Ireland
        new(33.10, 38.62, 124.60, 129.60, "KR", "South Korea"),    // before Japan (Busan, Seoul)
        new(37.40, 37.60, 130.70, 131.00, "KR", "South Korea"),    // Ulleungdo
        new(24.00, 30.00, 122.90, 131.40, "JP", "Japan"),          // Okinawa
        new(30.00, 38.60, 128.50, 142.10, "JP", "Japan"),          // Kyushu to Sendai
        new(38.60, 45.60, 139.30, 145.90, "JP", "Japan"),          // north Honshu, Hokkaido
        new(31.30, 49.00, -124.80, -67.00, "US", "United States"), // contiguous, north of Mexico
        new(29.00, 31.30, -104.50, -80.00, "US", "United States"), // Gulf coast, Houston
        new(25.80, 29.00, -99.50, -97.00, "US", "United States"),  // south Texas
        new(24.50, 29.00, -83.00, -80.00, "US", "United States"),  // Florida
    };

    static int Main(string[] args)
    {
        int port = 8090;
        if (args.Length > 0 && (!int.TryParse(args[0], NumberStyles.None, CultureInfo.InvariantCulture, out port)
                                || port < 1 || port > 65535))
        {
            Console.Error.WriteLine("usage: Geocoder [port]   (port 1-65535, default 8090)");
            return 2;
        }
        var listener = new HttpListener();
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        try { listener.Start(); }
        catch (HttpListenerException e)
        {
            Console.Error.WriteLine($"geocoder: cannot listen on 127.0.0.1:{port}: {e.Message}");
            return 1;
        }
        Console.WriteLine($"geocoder listening on http://127.0.0.1:{port}");
        Console.Out.Flush();
        while (true)
        {
            HttpListenerContext ctx = listener.GetContext();
            Task.Run(() => Handle(ctx)); // one slow client can't hold up the others
        }
    }

    static void Handle(HttpListenerContext ctx)
    {
        HttpListenerRequest req = ctx.Request;
        string status = "-";
        try
        {
            int code;
            byte[] body;
            if (req.Url.AbsolutePath != "/maps/api/geocode/json")
                (code, body) = (404, Status("NOT_FOUND"));
            else if (req.HttpMethod != "GET")
            {
                ctx.Response.AddHeader("Allow", "GET");
                (code, body) = (405, Status("INVALID_REQUEST"));
            }
            else
                (code, body) = Geocode(req.QueryString["latlng"]);
            ctx.Response.StatusCode = code;
            ctx.Response.ContentType = "application/json; charset=UTF-8";
            ctx.Response.ContentLength64 = body.Length;
            ctx.Response.OutputStream.Write(body, 0, body.Length);
            ctx.Response.Close();
            status = code.ToString(CultureInfo.InvariantCulture);
        }
        catch (Exception e) // e.g. the client went away, or the listener already answered it itself
        {
            status = "failed (" + e.GetType().Name + ")";
            try { ctx.Response.Abort(); } catch (ObjectDisposedException) { }
        }
        Console.WriteLine($"{req.HttpMethod} {req.RawUrl} {status}");
        Console.Out.Flush();
    }

    static (int, byte[]) Geocode(string latlng)
    {
        string[] parts = (latlng ?? "").Split(',');
        const NumberStyles style = NumberStyles.Float;
        CultureInfo inv = CultureInfo.InvariantCulture;
        if (parts.Length != 2
            || !double.TryParse(parts[0], style, inv, out double lat)
            || !double.TryParse(parts[1], style, inv, out double lng)
            || !(lat >= -90 && lat <= 90) || !(lng >= -180 && lng <= 180)) // also rejects NaN
            return (400, Status("INVALID_REQUEST"));

        Box hit = Array.Find(Boxes, b => lat >= b.LatMin && lat <= b.LatMax && lng >= b.LngMin && lng <= b.LngMax);
        if (hit == null)
            return (200, Status("ZERO_RESULTS"));

        string point = lat.ToString(inv) + "," + lng.ToString(inv);
        return (200, Json(w =>
        {
            w.WriteStartObject();
            w.WriteStartArray("results");
            w.WriteStartObject();
            w.WriteStartArray("address_components");
            // A first component that is not the country, so the client has to scan past it.
            Component(w, point, point, "plus_code");
            Component(w, hit.Name, hit.Code, "country", "political");
            w.WriteEndArray();
            w.WriteString("formatted_address", hit.Name);
            w.WriteStartArray("types");
            w.WriteStringValue("country");
            w.WriteStringValue("political");
            w.WriteEndArray();
            w.WriteEndObject();
            w.WriteEndArray();
            w.WriteString("status", "OK");
            w.WriteEndObject();
        }));
    }

    static void Component(Utf8JsonWriter w, string longName, string shortName, params string[] types)
    {
        w.WriteStartObject();
        w.WriteString("long_name", longName);
        w.WriteString("short_name", shortName);
        w.WriteStartArray("types");
        foreach (string t in types) w.WriteStringValue(t);
        w.WriteEndArray();
        w.WriteEndObject();
    }

    // {"results":[],"status":STATUS}, the API's answer when there is nothing to return.
    static byte[] Status(string status) => Json(w =>
    {
        w.WriteStartObject();
        w.WriteStartArray("results");
        w.WriteEndArray();
        w.WriteString("status", status);
        w.WriteEndObject();
    });

    static byte[] Json(Action<Utf8JsonWriter> write)
    {
        var ms = new MemoryStream();
        using (var w = new Utf8JsonWriter(ms)) write(w);
        return ms.ToArray();
    }
}
