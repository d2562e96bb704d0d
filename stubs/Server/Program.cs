// Stand-in for the backup service (BackupFilesApi) and the book host (BookInfo.DownloadUrl): a
// loopback server that keeps real files per signed-in user and serves the sample book as a zip.
using System.IO.Compression;
using System.Reflection;
using System.Text;
using System.Text.Json;

// "dotnet LoneWolf.Server.dll 5080" is short for "--urls http://127.0.0.1:5080"; with neither,
// the server listens on http://127.0.0.1:5080.
if (args.Length > 0 && int.TryParse(args[0], out int port))
{
    args = ["--urls", $"http://127.0.0.1:{port}", .. args[1..]];
}
else if (!args.Any(a => a.StartsWith("--urls")))
{
    args = ["--urls", "http://127.0.0.1:5080", .. args];
}

var builder = WebApplication.CreateBuilder(args);
var app = builder.Build();

string projectDir = typeof(Program).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == "ProjectDir").Value;
// Settings: --DataFolder / --BookFolder on the command line, or the same names as environment
// variables.
string dataFolder = Path.GetFullPath(app.Configuration["DataFolder"] ?? "server-data");
string bookFolder = Path.GetFullPath(app.Configuration["BookFolder"] ?? Path.Combine(projectDir, "..", "SampleBook"));
app.Logger.LogInformation("Backups kept in {DataFolder}, books made from {BookFolder}", dataFolder, bookFolder);

// The folder names of App.BookInfos; each is served as a zip of the sample book's files.
string[] bookNames = ["21votm", "22tbos", "23mh", "24rw", "25totw", "26tfobm", "27v", "28thos", "29tsoc"];

app.MapGet("/books/{name}", (string name) =>
{
    if (!bookNames.Contains(name) || !Directory.Exists(bookFolder))
    {
        return Results.NotFound();
    }

    // The files sit at the top of the zip, so the app unpacks them straight into Books/<n>.
    return Results.File(ZipFolder(bookFolder), "application/zip", name + ".zip");
});

// Every backup route needs the bearer token, checked before the request is read. One lock for
// every backup request, so an upload never overlaps a download or a delete.
var backupLock = new SemaphoreSlim(1, 1);
app.Use(async (context, next) =>
{
    if (!context.Request.Path.StartsWithSegments("/api/Files"))
    {
        await next(context);
        return;
    }

    string user = UserOf(context.Request);
    if (user == null)
    {
        context.Response.StatusCode = StatusCodes.Status401Unauthorized;
        return;
    }

    context.Items["user"] = Path.Combine(dataFolder, user);
    await backupLock.WaitAsync();
    try
    {
        await next(context);
    }
    finally
    {
        backupLock.Release();
    }
});
var files = app.MapGroup("/api/Files").DisableAntiforgery();

// A user's folder holds "backup/" (the files as they are on the device: the database at the top,
// one Character_<name>/ folder per profile) and "timestamp" (the unixTimeStamp of the last change).
files.MapPost("/UploadFile", async (HttpContext context, IFormFile file, long unixTimeStamp) =>
    await Save(context, file, null, unixTimeStamp));

files.MapPost("/UploadFileForProfile", async (HttpContext context, IFormFile file, string profileName, long unixTimeStamp) =>
    await Save(context, file, profileName, unixTimeStamp));

// The full backup replaces everything the user had; a zip that cannot be unpacked leaves the
// old backup as it was.
files.MapPost("/UploadBackupFile", (HttpContext context, IFormFile file, long unixTimeStamp) =>
{
    string userFolder = (string)context.Items["user"];
    string unpacked = Path.Combine(userFolder, "incoming");
    DeleteFolder(unpacked);
    try
    {
        // Copied first: the form's own stream cannot seek before its start when the bytes are
        // too short for a zip. Entries that would land outside the folder make this throw.
        using var stream = new MemoryStream();
        file.CopyTo(stream);
        ZipFile.ExtractToDirectory(stream, unpacked);
    }
    catch (Exception e) when (e is InvalidDataException || e is IOException)
    {
        DeleteFolder(unpacked);
        return Results.BadRequest("Not a usable zip file.");
    }

    DeleteFolder(Path.Combine(userFolder, "backup"));
    Directory.Move(unpacked, Path.Combine(userFolder, "backup"));
    File.WriteAllText(Path.Combine(userFolder, "timestamp"), unixTimeStamp.ToString());
    return Results.Ok();
});

files.MapDelete("/DeleteProfile", (HttpContext context, string profileName, long unixTimeStamp) =>
{
    string userFolder = (string)context.Items["user"];
    if (!IsPlainName(profileName))
    {
        return Results.BadRequest("Invalid profile name.");
    }

    // Deleting a profile the server never got is not an error: afterwards it is gone either way.
    DeleteFolder(Path.Combine(userFolder, "backup", profileName));
    File.WriteAllText(Path.Combine(userFolder, "timestamp"), unixTimeStamp.ToString());
    return Results.Ok();
});

files.MapGet("/DownloadBackupZip", (HttpContext context) =>
{
    string backup = Path.Combine((string)context.Items["user"], "backup");
    return Directory.Exists(backup) ? Results.File(ZipFolder(backup), "application/zip", "backup.zip") : Results.NotFound();
});

files.MapGet("/DoesBackupExist", (HttpContext context) =>
    Results.Text(Directory.Exists(Path.Combine((string)context.Items["user"], "backup")) ? "true" : "false"));

// 404 while the user has no backup.
files.MapGet("/LastBackupTimestamp", (HttpContext context) =>
{
    string timestamp = Path.Combine((string)context.Items["user"], "timestamp");
    return File.Exists(timestamp) ? Results.Text(File.ReadAllText(timestamp)) : Results.NotFound();
});

app.Run();

/// <summary>
/// Stores one uploaded file in the user's backup, at the top or in the profile's folder.
/// </summary>
async Task<IResult> Save(HttpContext context, IFormFile file, string profileName, long unixTimeStamp)
{
    string userFolder = (string)context.Items["user"];
    string fileName = Path.GetFileName(file.FileName);
    if (!IsPlainName(fileName) || (profileName != null && !IsPlainName(profileName)))
    {
        return Results.BadRequest("Invalid file or profile name.");
    }

    string folder = Path.Combine(userFolder, "backup", profileName ?? "");
    Directory.CreateDirectory(folder);
    using (FileStream target = File.Create(Path.Combine(folder, fileName)))
    {
        await file.CopyToAsync(target);
    }

    File.WriteAllText(Path.Combine(userFolder, "timestamp"), unixTimeStamp.ToString());
    return Results.Ok();
}

/// <summary>
/// The user of the bearer token: its "sub" claim, or null without a token, with an expired one or
/// with a user id that cannot be a folder name. The sign-in stand-in makes unsigned tokens, so no
/// signature is checked here: anyone on this machine can act as any user.
/// </summary>
string UserOf(HttpRequest request)
{
    string header = request.Headers.Authorization.ToString();
    if (!header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
    {
        return null;
    }

    string[] parts = header.Substring(7).Trim().Split('.');
    if (parts.Length < 2)
    {
        return null;
    }

    try
    {
        string payload = parts[1].Replace('-', '+').Replace('_', '/');
        payload = payload.PadRight(payload.Length + (4 - payload.Length % 4) % 4, '=');
        using JsonDocument claims = JsonDocument.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(payload)));
        if (claims.RootElement.TryGetProperty("exp", out JsonElement exp)
            && DateTimeOffset.FromUnixTimeSeconds(exp.GetInt64()) < DateTimeOffset.UtcNow)
        {
            return null;
        }

        string user = claims.RootElement.TryGetProperty("sub", out JsonElement sub) ? sub.GetString() : null;
        return IsPlainName(user) ? user : null;
    }
    catch (Exception e) when (e is FormatException || e is JsonException || e is InvalidOperationException)
    {
        return null;
    }
}

/// <summary>
/// True for a name that stays one file or folder name inside the folder it is joined to.
/// </summary>
bool IsPlainName(string name)
{
    return !string.IsNullOrWhiteSpace(name) && name != "." && name != ".." && name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0;
}

void DeleteFolder(string path)
{
    if (Directory.Exists(path))
    {
        Directory.Delete(path, true);
    }
}

byte[] ZipFolder(string folder)
{
    using var stream = new MemoryStream();
    ZipFile.CreateFromDirectory(folder, stream, CompressionLevel.Optimal, false);
    return stream.ToArray();
}
