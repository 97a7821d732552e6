using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;

namespace GraphMail
{
	/// <summary>
	/// Runtime key handling for the sync components. The product codes are passed by each
	/// component (Gmail 73, Office365 71, Amazonses 16, Cloudmailer 76). No key is accepted by
	/// the check: there is no development license to derive one from and no valid runtime key.
	/// </summary>
	internal static class LicenseHelper
	{
		/// <summary>
		/// Derives a runtime key from the development license installed on this machine. None is
		/// installed, so there is nothing to derive from and null is returned; state is left as it
		/// came in. Callers treat null as "no key" (the RuntimeLicense getters then answer "").
		/// </summary>
		internal static string s(int productCode, Type type, ref int state)
		{
			return null;
		}

		/// <summary>
		/// Checks the runtime key of a component. Every key is refused, so this always throws a
		/// LicenseException; RTKCheck calls it outside the engine try blocks, so the exception
		/// reaches the caller of the public member unchanged.
		/// </summary>
		internal static void d(int productCode, Type type, string rtk)
		{
			if (rtk == null || rtk.Length == 0)
			{
				throw new LicenseException(type, null, "No runtime license key was supplied for " + (type == null ? "this component" : type.Name) + ".");
			}
			throw new LicenseException(type, null, "The runtime license key supplied for " + (type == null ? "this component" : type.Name) + " is not valid.");
		}

		/// <summary>
		/// Describes the license state for Config("LicenseInfo"). It never checks or accepts the
		/// key; it only reports what the component holds.
		/// </summary>
		internal static string H(int productCode, Type type, string rtk, string extra)
		{
			StringBuilder info = new StringBuilder();
			info.Append("Component: ").Append(type == null ? "" : type.Name).Append("\r\n");
			info.Append("Product code: ").Append(productCode).Append("\r\n");
			info.Append("Node ID: ").Append(NodeIdProvider.s()).Append("\r\n");
			if (rtk == null || rtk.Length == 0)
			{
				info.Append("Runtime key: none\r\n");
			}
			else
			{
				info.Append("Runtime key: supplied\r\n");
			}
			info.Append("License: not valid");
			if (extra != null && extra.Length > 0)
			{
				info.Append("\r\n").Append(extra);
			}
			return info.ToString();
		}

		/// <summary>
		/// Called before a UseFIPSCompliantAPI setting reaches the engine. It does nothing itself;
		/// the key is judged by d, which the same Config call runs next.
		/// </summary>
		internal static void L(string rtk)
		{
		}
	}

	/// <summary>
	/// The async components' names for the LicenseHelper operations.
	/// </summary>
	internal static class LicenseKeyProvider
	{
		internal static string g(int productCode, Type type, ref int state)
		{
			return LicenseHelper.s(productCode, type, ref state);
		}

		internal static string S(int productCode, Type type, string rtk, string extra)
		{
			return LicenseHelper.H(productCode, type, rtk, extra);
		}

		internal static void n(string rtk)
		{
			LicenseHelper.L(rtk);
		}

		/// <summary>
		/// The key check for the async RTKCheck; refuses every key as LicenseHelper.d does.
		/// </summary>
		internal static void d(int productCode, Type type, string rtk)
		{
			LicenseHelper.d(productCode, type, rtk);
		}
	}

	/// <summary>
	/// The license object the providers return. It carries the saved key text (NUL-terminated,
	/// in the system default encoding) or nothing.
	/// </summary>
	internal sealed class LicenseBlob : License
	{
		private byte[] data;

		public LicenseBlob(byte[] data)
		{
			this.data = data;
		}

		public override string LicenseKey
		{
			get
			{
				if (data == null) return null;
				string key = Encoding.Default.GetString(data);
				int end = key.IndexOf('\0');
				return end >= 0 ? key.Substring(0, end) : key;
			}
		}

		public override void Dispose()
		{
			if (data != null)
			{
				Array.Clear(data, 0, data.Length);
				data = null;
			}
		}
	}

	/// <summary>
	/// Identifies this machine for Config("NodeID"): a hash of the machine name and the lowest
	/// hardware address of its network interfaces, shown as four groups of hex digits.
	/// </summary>
	internal static class NodeIdProvider
	{
		private static string nodeId;

		internal static string s()
		{
			if (nodeId != null) return nodeId;
			string address = "";
			try
			{
				foreach (NetworkInterface networkInterface in NetworkInterface.GetAllNetworkInterfaces())
				{
					if (networkInterface.NetworkInterfaceType == NetworkInterfaceType.Loopback) continue;
					string physical = networkInterface.GetPhysicalAddress().ToString();
					if (physical.Length == 0 || physical.Trim('0').Length == 0) continue;
					if (address.Length == 0 || String.CompareOrdinal(physical, address) < 0) address = physical;
				}
			}
			catch (Exception)
			{
				// Some platforms cannot list interfaces; the machine name alone is used then.
			}
			byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(Environment.MachineName.ToUpperInvariant() + "|" + address));
			StringBuilder id = new StringBuilder();
			for (int i = 0; i < 8; i++)
			{
				if (i > 0 && i % 2 == 0) id.Append('-');
				id.Append(hash[i].ToString("X2"));
			}
			nodeId = id.ToString();
			return nodeId;
		}
	}

	/// <summary>
	/// A run-time license context for the hosted-application branch of the component
	/// constructors. Keys saved through it are kept for the life of the process and read back by
	/// type.
	/// </summary>
	internal sealed class RuntimeLicenseContext : LicenseContext
	{
		private static readonly Dictionary<Type, string> savedKeys = new Dictionary<Type, string>();

		public RuntimeLicenseContext()
		{
		}

		public override LicenseUsageMode UsageMode
		{
			get { return LicenseUsageMode.Runtime; }
		}

		public override string GetSavedLicenseKey(Type type, Assembly resourceAssembly)
		{
			lock (savedKeys)
			{
				string key;
				return savedKeys.TryGetValue(type, out key) ? key : null;
			}
		}

		public override void SetSavedLicenseKey(Type type, string key)
		{
			lock (savedKeys)
			{
				savedKeys[type] = key;
			}
		}
	}
}
