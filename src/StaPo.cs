using System.Security.Cryptography.X509Certificates;
using System.Net.Security;

/// <summary>
/// This has the same signature as the delegate in System.Net.Security but is a separate type, so
/// the two cannot be assigned to each other directly.
/// </summary>
delegate bool RemoteCertificateValidationCallback(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors);

delegate void onPhoneCallDelegate();
