// Stand-in for the service's server (its REST API, its web site and its billing), for both brand paths, wellanix and kids2.
// HTTPS on localhost:8443 with the certificate that setup.sh makes; its data files lie beside it. Devices and subscriptions
// are kept while it runs; every user's subscription is inactive until a test's own call to test/subscription sets it.
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

var builder = WebApplication.CreateBuilder(args);
builder.WebHost.ConfigureKestrel(kestrel => kestrel.ListenLocalhost(8443, listen => listen.UseHttps(
    X509Certificate2.CreateFromPemFile("/etc/ssl/certs/stub-localhost.pem", "/etc/ssl/private/stub-localhost.key"))));
var app = builder.Build();

JsonNode Data(string file) => JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, file)));
var settings = Data("settings.json");
var users = Data("users.json").AsArray();
var catalogue = Data("catalogue.json").AsArray();
var devices = new HashSet<string>();
var active = new HashSet<string>();

string Key(string brand, object user, object device = null) => brand + "/" + user + "/" + device;
bool KeyIsRight(HttpRequest request) => request.Query["API-KEY"] == (string)settings["ApiKey"];
string Html(object text) => WebUtility.HtmlEncode(text?.ToString());
string Url(object text) => Uri.EscapeDataString(text.ToString());
IResult Page(string body) => Results.Content("<html><body dir=\"rtl\">" + body + "</body></html>", "text/html; charset=utf-8");

var site = app.MapGroup("/{brand:regex(^(wellanix|kids2)$)}");

site.MapGet("/rest-api/v100/windowsconfig", (HttpRequest request) =>
    KeyIsRight(request) ? Results.Json(settings["AppConfig"]) : Results.StatusCode(403));

site.MapPost("/rest-api/v100/login_Data", (string brand, HttpRequest request) =>
{
    if (!KeyIsRight(request))
        return Results.StatusCode(403);
    var form = request.Form;
    var user = users.FirstOrDefault(u => (string)u["email"] == form["email"] && (string)u["password"] == form["password"]);
    if (user == null || string.IsNullOrEmpty(form["deviceid"]))
        return Results.Json(new { status = "error", message = "ایمیل یا رمز عبور اشتباه است" });
    lock (devices)
    {
        devices.Add(Key(brand, user["id"], form["deviceid"]));
        return Results.Json(new { status = "success", user_id = (string)user["id"],
            substatus = active.Contains(Key(brand, user["id"])) ? "active" : "inactive" });
    }
});

site.MapPost("/test/subscription", (string brand, string user_id) =>
{
    lock (devices) active.Add(Key(brand, user_id));
    return Results.Json(new { status = "success" });
});

site.MapGet("/user/do_login_windows", (string brand, HttpRequest request) =>
{
    var user = users.FirstOrDefault(u => (string)u["id"] == request.Headers["userid"]);
    lock (devices)
        if (user != null && devices.Contains(Key(brand, user["id"], request.Headers["deviceid"])))
            return Page("<h1>سلام " + Html(user["name"]) + "</h1><p>به حساب خود وارد شدید.</p><a href=\"../\">خانه</a>");
    return Page("<h1>وارد نشده‌اید</h1><a href=\"../user/login\">ورود</a>");
});

site.MapGet("/pay_zarin/device_logout.php", (string brand, string userid, string deviceid, HttpRequest request) =>
{
    bool removed;
    lock (devices) removed = KeyIsRight(request) && devices.Remove(Key(brand, userid, deviceid));
    return Results.Json(new { status = removed ? "success" : "error" });
});

site.MapGet("/", () =>
{
    var page = new StringBuilder("<h1>ویدیوها</h1>");
    foreach (var video in catalogue)
    {
        var pid = Url(Convert.ToBase64String(Encoding.UTF8.GetBytes((string)video["media"])));
        var play = "play?type=vlc&pid=" + pid + "&l=" + Url(video["episode"]) + "&t=" + Url(video["title"]) + "&vt=" + video["type"]
            + (video["season"] == null ? "" : "&s=" + Url(video["season"]));
        var name = Html(video["title"]) + " | " + Html(video["episode"]);
        page.Append("<p><a href=\"" + Html(play) + "\">پخش " + name + "</a> <a href=\"" + Html("download?type=idm&pid=" + pid) + "\">دانلود " + name + "</a></p>");
    }
    page.Append("<p><a href=\"user/login\">ورود</a> <a href=\"subscription/purchase_plans\">خرید اشتراک</a> <a href=\"login/logout\">خروج</a></p>");
    page.Append("<p><a href=\"https://t.me/streamsupport\">تلگرام</a> <a href=\"https://www.instagram.com/streamsupport\">اینستاگرام</a>"
        + " <a href=\"whatsapp://send?phone=989120000000\">واتس‌اپ</a></p>");
    foreach (var entry in JsonNode.Parse((string)settings["AppConfig"]["winapp_applist"]).AsObject())
        page.Append("<p><a href=\"apps/" + Html(entry.Key) + "\">برنامه " + Html(entry.Key) + "</a></p>");
    return Page(page.ToString());
});

site.MapGet("/subscription/purchase_plans", () =>
{
    var page = new StringBuilder("<h1>خرید اشتراک</h1>");
    foreach (var plan in settings["Plans"].AsArray())
        page.Append("<p><a href=\"" + Html("createtransaction.php?msisdn=" + Url(plan["msisdn"]) + "&period=" + Url(plan["period"])) + "\">"
            + Html(plan["title"]) + "</a></p>");
    return Page(page + "<a href=\"../\">خانه</a>");
});

site.MapGet("/login/logout", () => Page("<h1>از حساب خود خارج شدید</h1><a href=\"../\">خانه</a>"));

app.Run();
