// Stand-in for the vendor's servers (not the real ones): the STS script, the file server,
// the licence server, the upload scripts and FTP. Every answer is computed from the data
// folder (argument 1): sts/ holds the STS data, www/<host>/ the files of each host, and
// www/files.vendor.example is the FTP root. A host named in offline.txt does not answer.
using System.Net;
using System.Security.Claims;
using System.Security.Cryptography.X509Certificates;
using FubarDev.FtpServer;
using FubarDev.FtpServer.AccountManagement;
using FubarDev.FtpServer.FileSystem.DotNet;
using Microsoft.AspNetCore.Server.Kestrel.Core;

string root = Path.GetFullPath(args[0]);
string sts = Path.Combine(root, "sts");
string www = Path.Combine(root, "www");
string fileHost = "files.vendor.example";

var builder = WebApplication.CreateBuilder();
builder.Logging.ClearProviders();
builder.WebHost.ConfigureKestrel(k =>
{
    k.Limits.MaxRequestBodySize = null;
    k.Listen(IPAddress.Loopback, 80);
    k.Listen(IPAddress.Loopback, 443, o => o.UseHttps(
        X509Certificate2.CreateFromPemFile(Path.Combine(root, "cert", "server.crt"), Path.Combine(root, "cert", "server.key"))));
});
builder.Services.Configure<DotNetFileSystemOptions>(o => o.RootPath = Path.Combine(www, fileHost));
builder.Services.Configure<FtpServerOptions>(o => { o.ServerAddress = "127.0.0.1"; o.Port = 2121; });
builder.Services.AddSingleton<IMembershipProvider>(new Accounts(Vendors));
builder.Services.AddFtpServer(b => b.UseDotNetFileSystem());
var app = builder.Build();

app.Use(async (context, next) =>
{
    string offline = Path.Combine(root, "offline.txt");
    if (File.Exists(offline) && File.ReadAllLines(offline).Contains(context.Request.Host.Host))
        context.Response.StatusCode = 503;
    else
        await next();
});

app.MapGet("/sts/stsx.php", (HttpRequest r) => Sts(r.Query));
app.MapGet("/sts/stl_service.php", () => "status=err;");
app.MapGet("/sts_service.php", () => "status=err;");
app.MapPost("/sts/stl_upload.php", async (HttpRequest r) =>
{
    var file = (await r.ReadFormAsync()).Files.FirstOrDefault();
    if (file == null) return "status=err;msg=no file;";
    string target = Path.Combine(root, "uploads", Path.GetFileName(file.FileName));
    Directory.CreateDirectory(Path.GetDirectoryName(target));
    using (var output = File.Create(target)) await file.CopyToAsync(output);
    return "status=ok;";
});
app.MapPost("/sts/upload_binary.php", async (HttpContext c) =>
{
    string key = c.Request.Headers["X-Upload-Key"];
    var form = await c.Request.ReadFormAsync();
    string target = form["target"], name = form["targetfilename"];
    var file = form.Files.GetFile("file");
    if (string.IsNullOrEmpty(key) || !Vendors().Any(v => v.GetValueOrDefault("upload_key") == key))
        return Results.Text("status=err;msg=invalid upload key;", statusCode: 403);
    if (file == null || string.IsNullOrEmpty(target) || string.IsNullOrEmpty(name) ||
        target.Split('/').Any(p => p == "" || p == "." || p == "..") || name.Contains('/') || name == "..")
        return Results.Text("status=err;msg=invalid target;", statusCode: 400);
    string path = Path.Combine(www, fileHost, target, name);
    if (File.Exists(path) && form["overwrite"] != "1")
        return Results.Text("status=err;msg=file exists;", statusCode: 409);
    Directory.CreateDirectory(Path.GetDirectoryName(path));
    using (var output = File.Create(path)) await file.CopyToAsync(output);
    return Results.Text("status=ok;");
});
app.MapGet("/{**path}", (HttpContext c, string path) =>
{
    string file = Path.GetFullPath(Path.Combine(www, c.Request.Host.Host, path ?? ""));
    if (!file.StartsWith(Path.Combine(www, c.Request.Host.Host) + "/") || !File.Exists(file))
        return Results.NotFound();
    return Results.File(file, "application/octet-stream");
});

await app.Services.GetRequiredService<IFtpServerHost>().StartAsync(CancellationToken.None);
app.Run();

// The STS script: the command is a bare key of the query.
string Sts(IQueryCollection q)
{
    if (q.ContainsKey("ping")) return "status=ok;";
    if (q.ContainsKey("verifyBundle") || q.ContainsKey("verifyBuild") || q.ContainsKey("lcm"))
        return "#LCRBEGIN#status=err;l_status=invalid;#LCREND#";
    string vendor = q["vendor"], pversion = q["pversion"];
    var init = Read(Path.Combine(sts, "init.txt"));
    var data = vendor == null ? null : Read(Path.Combine(sts, "vendors", vendor + ".txt"));
    string vendorUrl = init["url_root"] + vendor + "/" + pversion + "/";
    if (q.ContainsKey("getSTIMInitData"))
        return Answer(init);
    if (q.ContainsKey("verifyUser"))
    {
        var account = Read(Path.Combine(sts, "vendors", q["user"] + ".txt"));
        return account.Count > 0 && account["pass"] == q["pass"] ? "status=ok;" : "status=err;";
    }
    if (q.ContainsKey("getVar"))
        return Answer(Vars(Path.Combine(sts, "vars", "_global", q["node"] + ".txt"), q["var"]));
    if (q.ContainsKey("getSTLProductName"))
    {
        var names = Read(Path.Combine(sts, "stl.txt"));
        string id = q["stlid"].FirstOrDefault() ?? q["stdlid"];
        return id != null && names.TryGetValue(id, out string name) ? "status=ok;name=" + name + ";" : "status=err;";
    }
    if (data == null || data.Count == 0 || string.IsNullOrEmpty(pversion) && q.ContainsKey("getVendorData"))
        return "status=err;";
    if (q.ContainsKey("getVendorData"))
        return Answer(new Dictionary<string, string> { ["id"] = vendor, ["name"] = data["name"], ["homepage"] = data["homepage"],
            ["url"] = vendorUrl, ["stimtarget"] = data["stimtarget"] });
    if (q.ContainsKey("getSTIMProducts"))
    {
        string list = Path.Combine(sts, "products", vendor, pversion + ".xml");
        return File.Exists(list) ? File.ReadAllText(list) : "status=err;";
    }
    if (q.ContainsKey("getVendorBaseUrl"))
        return "status=ok;url=" + vendorUrl + ";";
    if (q.ContainsKey("getVendorProductUrl"))
    {
        string list = Path.Combine(sts, "products", vendor, pversion + ".xml");
        string pid = q["pid"];
        var product = File.Exists(list) ? File.ReadLines(list).FirstOrDefault(l => l.Contains("id=\"" + pid + "\"")) : null;
        if (product == null) return "status=err;";
        var local = System.Text.RegularExpressions.Regex.Match(product, "localname=\"([^\"]*)\"").Groups[1].Value;
        return "status=ok;url=" + vendorUrl + (local == "" ? pid : local) + "/;";
    }
    if (q.ContainsKey("getVendorVar"))
        return Answer(Vars(Path.Combine(sts, "vars", vendor, (q["node"].FirstOrDefault() ?? "_vendor") + ".txt"), q["var"]));
    if (q.ContainsKey("getProductVar"))
        return Answer(Vars(Path.Combine(sts, "vars", vendor, "product_" + q["pid"] + ".txt"), "*"));
    return "status=err;";
}

Dictionary<string, string> Vars(string file, string name)
{
    var all = Read(file);
    if (name == "*" || all.Count == 0) return all;
    return all.Where(p => p.Key == name).ToDictionary(p => p.Key, p => p.Value);
}

string Answer(Dictionary<string, string> values) =>
    values.Count == 0 ? "status=err;" : "status=ok;" + string.Concat(values.Select(p => p.Key + "=" + p.Value + ";"));

IEnumerable<Dictionary<string, string>> Vendors() =>
    Directory.GetFiles(Path.Combine(sts, "vendors"), "*.txt").Select(Read);

static Dictionary<string, string> Read(string file)
{
    var values = new Dictionary<string, string>();
    if (!File.Exists(file)) return values;
    foreach (string line in File.ReadAllLines(file))
    {
        int eq = line.IndexOf('=');
        if (eq > 0 && !line.StartsWith("#")) values[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
    }
    return values;
}

// FTP accounts: each vendor's ftp_user and ftp_pass.
class Accounts : IMembershipProvider
{
    private readonly Func<IEnumerable<Dictionary<string, string>>> m_vendors;
    public Accounts(Func<IEnumerable<Dictionary<string, string>>> vendors) { m_vendors = vendors; }

    public Task<MemberValidationResult> ValidateUserAsync(string username, string password)
    {
        if (!m_vendors().Any(v => v.GetValueOrDefault("ftp_user") == username && v.GetValueOrDefault("ftp_pass") == password))
            return Task.FromResult(new MemberValidationResult(MemberValidationStatus.InvalidLogin));
        var identity = new ClaimsIdentity("ftp");
        identity.AddClaim(new Claim(ClaimTypes.Name, username));
        return Task.FromResult(new MemberValidationResult(MemberValidationStatus.AuthenticatedUser, new ClaimsPrincipal(identity)));
    }
}
