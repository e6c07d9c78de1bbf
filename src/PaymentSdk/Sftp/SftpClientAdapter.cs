using System.IO;
using Renci.SshNet;

namespace ELROLIN.Payment.PaymentSdk.Sftp;

/// <summary>
/// ISftpClient 的实现，内部包装 SSH.NET 的 SftpClient。
/// </summary>
public sealed class SftpClientAdapter : ISftpClient
{
    private readonly SftpClient _client;

    public SftpClientAdapter(SftpOptions options)
    {
        // Password authentication only; the constructor does not connect, so Connect must be
        // called before OpenRead. Connect trusts only the host key whose fingerprint matches
        // HostKeyFingerprint.
        _client = new SftpClient(options.Host, options.Port, options.Username, options.Password);
        _client.HostKeyReceived += (_, e) => e.CanTrust = "SHA256:" + e.FingerPrintSHA256 == options.HostKeyFingerprint;
    }

    public void Connect() => _client.Connect();

    public Stream OpenRead(string path) => _client.OpenRead(path);

    public void Dispose() => _client.Dispose();
}
