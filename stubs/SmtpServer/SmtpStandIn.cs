// Stands in for the SMTP server that WatchfulCore.Email.EmailMaker sends report e-mails to
// (MailKit SmtpClient: Connect with SecureSocketOptions.Auto, Authenticate, Send, Disconnect).
// No STARTTLS is offered; AUTH PLAIN and LOGIN accept any credentials; each message's DATA is
// stored as a .eml file in Folder.
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace SmtpServer;

public sealed class SmtpStandIn : IDisposable
{
    private TcpListener? listener;
    private CancellationTokenSource? cts;
    private int counter;

    public SmtpStandIn(string folder, int port = 0)
    {
        Folder = Path.GetFullPath(folder);
        Port = port;
    }

    /// <summary>The port listened on; after Start with port 0 it is the one the system gave.</summary>
    public int Port { get; private set; }

    public string Folder { get; }

    public void Start()
    {
        Directory.CreateDirectory(Folder);
        cts = new CancellationTokenSource();
        listener = new TcpListener(IPAddress.Loopback, Port);
        listener.Start();
        Port = ((IPEndPoint)listener.LocalEndpoint).Port;
        _ = AcceptLoop(listener, cts.Token);
    }

    public void Stop()
    {
        cts?.Cancel();
        listener?.Stop();
        listener = null;
    }

    public void Dispose() => Stop();

    private async Task AcceptLoop(TcpListener l, CancellationToken ct)
    {
        while (!ct.IsCancellationRequested)
        {
            TcpClient client;
            try
            {
                client = await l.AcceptTcpClientAsync(ct);
            }
            catch (Exception)
            {
                return;
            }
            _ = Task.Run(() => Serve(client, ct));
        }
    }

    private async Task Serve(TcpClient client, CancellationToken ct)
    {
        using (client)
        {
            try
            {
                var stream = client.GetStream();
                var reader = new LineReader(stream);
                async Task Reply(string text) => await stream.WriteAsync(Encoding.ASCII.GetBytes(text + "\r\n"), ct);

                await Reply("220 localhost ESMTP Watchful SMTP stand-in");
                while (true)
                {
                    byte[]? raw = await reader.ReadLineAsync(ct);
                    if (raw == null)
                        return;
                    string line = Encoding.UTF8.GetString(raw);
                    int space = line.IndexOf(' ');
                    string verb = (space < 0 ? line : line[..space]).ToUpperInvariant();
                    string arg = space < 0 ? "" : line[(space + 1)..].Trim();

                    switch (verb)
                    {
                        case "EHLO":
                            // SIZE is advertised but never checked on DATA, whereas a standard
                            // SMTP server refuses larger messages.
                            await Reply("250-localhost\r\n250-AUTH PLAIN LOGIN\r\n250-8BITMIME\r\n250 SIZE 104857600");
                            break;
                        case "HELO":
                            await Reply("250 localhost");
                            break;
                        case "AUTH":
                            await Authenticate(arg, reader, Reply, ct);
                            break;
                        // These are accepted with no checks or state, and DATA needs no earlier
                        // MAIL or RCPT. A standard SMTP server refuses DATA out of sequence with
                        // 503.
                        case "MAIL":
                        case "RCPT":
                        case "RSET":
                        case "NOOP":
                            await Reply("250 2.0.0 OK");
                            break;
                        case "DATA":
                            await Reply("354 End data with <CR><LF>.<CR><LF>");
                            string? file = await ReceiveData(reader, ct);
                            if (file == null)
                                return;
                            await Reply($"250 2.0.0 OK stored as {Path.GetFileName(file)}");
                            break;
                        case "QUIT":
                            await Reply("221 2.0.0 Bye");
                            return;
                        default:
                            await Reply("502 5.5.2 Command not implemented");
                            break;
                    }
                }
            }
            catch (Exception) when (ct.IsCancellationRequested)
            {
            }
            catch (IOException)
            {
            }
        }
    }

    private static async Task Authenticate(string arg, LineReader reader, Func<string, Task> reply, CancellationToken ct)
    {
        string[] parts = arg.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        string mechanism = parts.Length > 0 ? parts[0].ToUpperInvariant() : "";
        string? initial = parts.Length > 1 ? parts[1] : null;

        if (mechanism == "PLAIN")
        {
            if (initial == null)
            {
                await reply("334 ");
                initial = await ReadText(reader, ct);
            }
        }
        else if (mechanism == "LOGIN")
        {
            if (initial == null)
            {
                await reply("334 VXNlcm5hbWU6");
                await ReadText(reader, ct);
            }
            await reply("334 UGFzc3dvcmQ6");
            await ReadText(reader, ct);
        }
        else
        {
            await reply("504 5.5.4 Unrecognized authentication type");
            return;
        }
        await reply("235 2.7.0 Authentication successful");
    }

    private static async Task<string> ReadText(LineReader reader, CancellationToken ct)
    {
        byte[] raw = await reader.ReadLineAsync(ct) ?? throw new IOException("Connection closed");
        return Encoding.ASCII.GetString(raw);
    }

    /// <summary>Reads DATA lines up to the lone dot, removes dot-stuffing and writes a .eml file.</summary>
    private async Task<string?> ReceiveData(LineReader reader, CancellationToken ct)
    {
        using var message = new MemoryStream();
        while (true)
        {
            byte[]? raw = await reader.ReadLineAsync(ct);
            if (raw == null)
                return null;
            if (raw.Length == 1 && raw[0] == (byte)'.')
                break;
            int start = raw.Length > 0 && raw[0] == (byte)'.' ? 1 : 0;
            message.Write(raw, start, raw.Length - start);
            message.Write("\r\n"u8);
        }

        string name = $"{DateTime.UtcNow:yyyyMMdd-HHmmss-fff}-{Interlocked.Increment(ref counter)}.eml";
        string path = Path.Combine(Folder, name);
        await File.WriteAllBytesAsync(path, message.ToArray(), ct);
        return path;
    }

    /// <summary>Reads CRLF-ended lines as bytes, so 8-bit message content is kept as sent.</summary>
    private sealed class LineReader(Stream stream)
    {
        private readonly byte[] buffer = new byte[8192];
        private int position;
        private int length;

        public async Task<byte[]?> ReadLineAsync(CancellationToken ct)
        {
            var line = new MemoryStream();
            while (true)
            {
                if (position == length)
                {
                    length = await stream.ReadAsync(buffer, ct);
                    position = 0;
                    if (length == 0)
                        return null;
                }
                int newline = Array.IndexOf(buffer, (byte)'\n', position, length - position);
                int end = newline < 0 ? length : newline;
                line.Write(buffer, position, end - position);
                position = newline < 0 ? length : newline + 1;
                if (newline >= 0)
                {
                    byte[] bytes = line.ToArray();
                    return bytes.Length > 0 && bytes[^1] == (byte)'\r' ? bytes[..^1] : bytes;
                }
            }
        }
    }
}
