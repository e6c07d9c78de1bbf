/*
 * Connection settings for downloading reconciliation files over SFTP. [Required] marks the fields
 * with no usable default; those empty-string defaults fail that check wherever data annotation
 * validation runs, while Port defaults to 22.
 */
using System.ComponentModel.DataAnnotations;

namespace ELROLIN.Payment.PaymentSdk.Sftp;

public sealed class SftpOptions
{
    [Required]
    public string Host { get; set; } = string.Empty;

    public int Port { get; set; } = 22;

    [Required]
    public string Username { get; set; } = string.Empty;

    [Required]
    public string Password { get; set; } = string.Empty;

    /// <summary>远程对账文件目录</summary>
    [Required]
    public string RemoteDirectory { get; set; } = string.Empty;

    /// <summary>服务器主机密钥的 SHA256 指纹，格式同 ssh-keygen -lf 的输出（"SHA256:..."）</summary>
    [Required]
    public string HostKeyFingerprint { get; set; } = string.Empty;
}
