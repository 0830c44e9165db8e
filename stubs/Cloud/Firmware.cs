// Stand-in for the cloud's firmware server: the firmware list of a dive computer model and the
// firmware files it names, served from the folder given by --firmware.
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace TordefenCloud
{
    /// <summary>
    /// A firmware file is named HARDWARETYPE_LANGUAGE_VERSION.EXT (e.g. 0C-0D_English_V93.aes):
    /// GET /firmware/list?hardwareType=0C-0D lists the files of that hardware type (hardware type,
    /// language, version, uri, md5); GET /firmware/files/NAME returns a file's bytes.
    /// </summary>
    public static class Firmware
    {
        public static void Map(WebApplication app, string folder)
        {
            app.MapGet("/firmware/list", (string hardwareType, HttpContext context) =>
            {
                var files = folder == null || !Directory.Exists(folder) ? new string[0] : Directory.GetFiles(folder);
                var list = files.Select(path => new { Path = path, Parts = Path.GetFileNameWithoutExtension(path).Split('_') })
                    .Where(file => file.Parts.Length == 3 && string.Equals(file.Parts[0], hardwareType, StringComparison.OrdinalIgnoreCase))
                    .OrderBy(file => file.Path, StringComparer.Ordinal)
                    .Select(file => new
                    {
                        HardwareType = file.Parts[0],
                        Language = file.Parts[1],
                        Version = file.Parts[2],
                        Uri = $"{context.Request.Scheme}://{context.Request.Host}/firmware/files/{Uri.EscapeDataString(Path.GetFileName(file.Path))}",
                        md5 = Convert.ToHexString(MD5.HashData(File.ReadAllBytes(file.Path))).ToLowerInvariant()
                    });
                return Results.Json(list.ToList());
            });

            app.MapGet("/firmware/files/{name}", (string name) =>
            {
                var path = folder == null ? null : Path.Combine(folder, Path.GetFileName(name));
                return path != null && File.Exists(path) ? Results.Bytes(File.ReadAllBytes(path), "application/octet-stream") : Results.NotFound();
            });
        }
    }
}
