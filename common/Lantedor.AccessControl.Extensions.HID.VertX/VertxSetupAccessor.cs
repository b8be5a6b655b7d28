using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Text;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

/// <summary>
/// The web setup of a VertX unit (its admin pages): the settings are "key=value" lines read from
/// {Scheme}://unit[:Port]/setup/config and written back there; the unit's certificate is checked
/// by the caller's callback. A setting of the host may point Scheme and Port elsewhere (plain http).
/// </summary>
public static class VertxSetupAccessor
{
    public static string Scheme { get; set; } = "https";

    /// <summary>The web setup's port; the scheme's own when null.</summary>
    public static int? Port { get; set; }

    private static readonly string[] s_unsafeProtocols = { "Telnet", "Ftp", "Ssh" };

    /// <summary>The unit's settings, or None when it cannot be reached (a refused login throws).</summary>
    public static FSharpOption<FSharpMap<string, string>> tryGetHidConfig(WebClient wc, RemoteCertificateValidationCallback validation, string ip, string user, string password)
    {
        try
        {
            var text = Request(wc, validation, ip, user, password, "config", null);
            return FSharpOption<FSharpMap<string, string>>.Some(toMap(Parse(text)));
        }
        catch (WebException ex) when (ex.Response == null)
        {
            return null;
        }
    }

    public static Dictionary<string, string> toDictionary(FSharpMap<string, string> map)
    {
        return map.ToDictionary(p => p.Key, p => p.Value);
    }

    public static FSharpMap<string, string> toMap(Dictionary<string, string> dictionary)
    {
        return new FSharpMap<string, string>(dictionary.Select(p => Tuple.Create(p.Key, p.Value)));
    }

    /// <summary>Writes the settings that differ from the old ones.</summary>
    public static void setConfig(FSharpMap<string, string> oldConfig, WebClient wc, RemoteCertificateValidationCallback validation, string ip, string user, string password, FSharpMap<string, string> newConfig)
    {
        var changed = newConfig.Where(p => !oldConfig.ContainsKey(p.Key) || oldConfig[p.Key] != p.Value).ToList();
        if (changed.Count == 0)
            return;
        Request(wc, validation, ip, user, password, "config", string.Join("\n", changed.Select(p => p.Key + "=" + p.Value)));
    }

    /// <summary>Enables or disables Telnet, FTP and SSH.</summary>
    public static void toggleUnsafeProtocols(FSharpMap<string, string> oldConfig, WebClient wc, string ip, string user, string password, bool enable, RemoteCertificateValidationCallback validation)
    {
        var updated = toDictionary(oldConfig);
        foreach (var protocol in s_unsafeProtocols)
            updated[protocol] = enable ? "yes" : "no";
        setConfig(oldConfig, wc, validation, ip, user, password, toMap(updated));
    }

    /// <summary>Asks the unit to add the interface boards it found and has not configured.</summary>
    public static void addUnconfigured(string ip, string password, RemoteCertificateValidationCallback validation)
    {
        using (var wc = new WebClient())
            Request(wc, validation, ip, "admin", password, "addunconfigured", string.Empty);
    }

    private static string Request(WebClient wc, RemoteCertificateValidationCallback validation, string ip, string user, string password, string page, string body)
    {
        var previous = ServicePointManager.ServerCertificateValidationCallback;
        ServicePointManager.ServerCertificateValidationCallback = validation;
        try
        {
            wc.Credentials = new NetworkCredential(user, password);
            var address = Scheme + "://" + ip + (Port.HasValue ? ":" + Port : string.Empty) + "/setup/" + page;
            return body == null ? wc.DownloadString(address) : wc.UploadString(address, body);
        }
        finally
        {
            ServicePointManager.ServerCertificateValidationCallback = previous;
        }
    }

    private static Dictionary<string, string> Parse(string text)
    {
        return text.Split(new[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries).Select(l => l.Split(new[] { '=' }, 2))
            .Where(p => p.Length == 2).GroupBy(p => p[0].Trim()).ToDictionary(g => g.Key, g => g.Last()[1].Trim());
    }
}
