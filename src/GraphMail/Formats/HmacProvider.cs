using System;
using System.Security.Cryptography;

namespace GraphMail
{
	/// <summary>
	/// Digests and HMACs by algorithm name. Names are matched ignoring case and dashes, so
	/// "sha-256", "SHA256" and "hmacSHA256" all work. An unknown name throws; the callers turn
	/// that into their own error.
	/// </summary>
	internal static partial class HmacProvider
	{
		private static string Normalize(string algorithm)
		{
			return (algorithm == null ? "" : algorithm).Replace("-", "").Replace("_", "").ToLowerInvariant();
		}

		/// <summary>
		/// Message digest: SHA-1 or SHA-256.
		/// </summary>
		public static byte[] Digest(string algorithm, byte[] data)
		{
			switch (Normalize(algorithm))
			{
				case "sha1":
					return SHA1.HashData(data);
				case "sha256":
					return SHA256.HashData(data);
				default:
					throw new ArgumentException("Unsupported hash algorithm: " + algorithm);
			}
		}

		/// <summary>
		/// HMAC with "hmacSHA1" or "hmacSHA256".
		/// </summary>
		public static byte[] Hmac(string algorithm, byte[] key, byte[] data)
		{
			switch (Normalize(algorithm))
			{
				case "hmacsha1":
					return HMACSHA1.HashData(key, data);
				case "hmacsha256":
					return HMACSHA256.HashData(key, data);
				default:
					throw new ArgumentException("Unsupported HMAC algorithm: " + algorithm);
			}
		}
	}
}
