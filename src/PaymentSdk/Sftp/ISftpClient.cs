using System;
using System.IO;

namespace ELROLIN.Payment.PaymentSdk.Sftp;

/// <summary>
/// 对账下载所需的最小 SFTP 客户端。
/// </summary>
public interface ISftpClient : IDisposable
{
    void Connect();

    Stream OpenRead(string path);
}
