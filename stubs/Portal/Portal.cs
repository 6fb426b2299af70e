// Portal stand-in: plays the GALDALIA portal on 127.0.0.1 (--urls, --data FILE). /check answers 200; /api/info runs
// the NTLM handshake and answers the users of domain BCNET in the data file with its app info, others get 401.
// A plain sign-in stand-in: it checks user and domain, not the password.
using System.Text;
using System.Text.Json.Nodes;

public static class Portal
{
    public static void Main(string[] args) => Build(args).Run();

    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        var data = JsonNode.Parse(File.ReadAllText(builder.Configuration["data"] ?? Path.Combine(AppContext.BaseDirectory, "portal.json")));
        var users = data["users"].AsArray().Select(u => (string)u).ToHashSet(StringComparer.OrdinalIgnoreCase);
        var app = builder.Build();
        app.MapGet("/check", () => Results.Ok());
        app.MapGet("/api/info", (HttpContext http) =>
        {
            string auth = http.Request.Headers.Authorization;
            var msg = auth != null && auth.StartsWith("NTLM ") ? Convert.FromBase64String(auth.Substring(5)) : new byte[0];
            if (msg.Length >= 64 && msg[8] == 3 && Field(msg, 28) == "BCNET" && users.Contains(Field(msg, 36)))
                return Results.Text(data["info"].ToJsonString(), "application/json");
            http.Response.Headers.WWWAuthenticate = msg.Length >= 16 && msg[8] == 1
                ? "NTLM " + Convert.ToBase64String(Challenge(BitConverter.ToUInt32(msg, 12)))
                : "NTLM";
            return Results.StatusCode(401);
        });
        return app;
    }

    // A string of an NTLM message: length at `at`, offset at `at + 4`; UTF-16 when the Unicode flag is set.
    static string Field(byte[] msg, int at)
    {
        var encoding = (msg[60] & 1) != 0 ? Encoding.Unicode : Encoding.ASCII;
        return encoding.GetString(msg, BitConverter.ToInt32(msg, at + 4), BitConverter.ToUInt16(msg, at)).ToUpperInvariant();
    }

    // The CHALLENGE message: the client's flags with target info (the domain as NetBIOS computer and domain name,
    // which the client wants when it signs), the domain as target and a random challenge.
    static byte[] Challenge(uint flags)
    {
        var target = Encoding.Unicode.GetBytes("BCNET");
        var info = new MemoryStream();
        var writer = new BinaryWriter(info);
        foreach (var id in new short[] { 1, 2 })
        {
            writer.Write(id); writer.Write((short)target.Length); writer.Write(target);
        }
        writer.Write(0);
        var msg = new MemoryStream();
        writer = new BinaryWriter(msg);
        writer.Write(Encoding.ASCII.GetBytes("NTLMSSP\0")); writer.Write(2);
        writer.Write((short)target.Length); writer.Write((short)target.Length); writer.Write(56);
        writer.Write(flags | 0x00800000); writer.Write(Guid.NewGuid().ToByteArray(), 0, 8); writer.Write(0L);
        writer.Write((short)info.Length); writer.Write((short)info.Length); writer.Write(56 + target.Length);
        writer.Write(new byte[] { 6, 1, 0, 0, 0, 0, 0, 15 });
        writer.Write(target); writer.Write(info.ToArray());
        return msg.ToArray();
    }
}
