using System;
using System.Security.Cryptography.X509Certificates;

namespace GraphMail
{
	/// <summary>
	/// A certificate as the sync engine holds it: the server certificate to accept
	/// (SSLAcceptServerCert), the client certificate with its private key (SSLCert), or the
	/// certificate the server presented (SSLServerCert).
	/// </summary>
	internal sealed class CertificateHandle
	{
		private readonly X509Certificate2 certificate;

		public CertificateHandle(X509Certificate2 certificate)
		{
			this.certificate = certificate;
		}

		public X509Certificate2 GetCertificate()
		{
			return certificate;
		}

		/// <summary>
		/// True when other is the same certificate (same DER encoding).
		/// </summary>
		public bool Matches(X509Certificate2 other)
		{
			return certificate != null && other != null && certificate.RawData.AsSpan().SequenceEqual(other.RawData);
		}
	}
}
