// Stand-in for Mono.Android's Java.Security and Javax.Net.Ssl: the platform's TLS set-up. The default
// trust manager checks a chain against the machine's root certificates (.NET X509Chain); the default
// host name verifier matches the peer certificate's DNS name. Square.OkHttp's stand-in uses them for
// an https address.
using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Android.Runtime;

// OkHttp's stand-in reads the trust managers an SSL socket factory was made with.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Square.OkHttp")]

namespace Java.Security
{
	public class KeyStore : Java.Lang.Object
	{
	}

	public class SecureRandom : Java.Lang.Object
	{
	}

	public class GeneralSecurityException : Java.Lang.Exception
	{
		public GeneralSecurityException(string message) : base(message)
		{
		}
	}

	public class NoSuchAlgorithmException : GeneralSecurityException
	{
		public NoSuchAlgorithmException(string message) : base(message)
		{
		}
	}
}

namespace Java.Security.Cert
{
	public class X509Certificate : Java.Lang.Object
	{
		internal X509Certificate(X509Certificate2 certificate)
		{
			Certificate = certificate;
		}

		/// <summary>The certificate itself (stand-in link to .NET).</summary>
		internal X509Certificate2 Certificate { get; }
	}

	public class CertificateException : GeneralSecurityException
	{
		public CertificateException(string message) : base(message)
		{
		}
	}
}

namespace Javax.Net.Ssl
{
	using Java.Security;
	using Java.Security.Cert;

	public interface ITrustManager : IJavaObject
	{
	}

	public interface IKeyManager : IJavaObject
	{
	}

	public interface IX509TrustManager : ITrustManager
	{
		void CheckClientTrusted(X509Certificate[] chain, string authType);
		void CheckServerTrusted(X509Certificate[] chain, string authType);
		X509Certificate[] GetAcceptedIssuers();
	}

	public interface ISSLSession : IJavaObject
	{
		X509Certificate[] GetPeerCertificates();
	}

	public interface IHostnameVerifier : IJavaObject
	{
		bool Verify(string hostname, ISSLSession session);
	}

	public class TrustManagerFactory : Java.Lang.Object
	{
		bool m_Initialized;

		public static string DefaultAlgorithm => "PKIX";

		public static TrustManagerFactory GetInstance(string algorithm)
		{
			// Names are matched case-sensitively here, whereas Java's provider lookup ignores
			// case, so "pkix" fails only in this stub.
			if (algorithm != "PKIX" && algorithm != "X509")
				throw new NoSuchAlgorithmException(algorithm + " TrustManagerFactory not available");
			return new TrustManagerFactory();
		}

		/// <summary>A null key store means the system's installed certificates (the only store here).</summary>
		public void Init(KeyStore ks)
		{
			// The key store is ignored, so even a non-null store yields the system roots, unlike
			// Android, which then trusts only that store's certificates.
			m_Initialized = true;
		}

		public ITrustManager[] GetTrustManagers()
		{
			if (!m_Initialized) throw new Java.Lang.Exception("TrustManagerFactoryImpl is not initialized");
			return new ITrustManager[] { new SystemTrustManager() };
		}

		sealed class SystemTrustManager : Java.Lang.Object, IX509TrustManager
		{
			public void CheckClientTrusted(X509Certificate[] chain, string authType) => Check(chain);

			public void CheckServerTrusted(X509Certificate[] chain, string authType) => Check(chain);

			public X509Certificate[] GetAcceptedIssuers()
			{
				using (var store = new X509Store(StoreName.Root, StoreLocation.LocalMachine))
				{
					store.Open(OpenFlags.ReadOnly);
					return store.Certificates.Cast<X509Certificate2>().Select(c => new X509Certificate(c)).ToArray();
				}
			}

			static void Check(X509Certificate[] chain)
			{
				if (chain == null || chain.Length == 0)
					throw new ArgumentException("null or zero-length certificate chain");
				using (var builder = new X509Chain())
				{
					foreach (var certificate in chain.Skip(1)) builder.ChainPolicy.ExtraStore.Add(certificate.Certificate);
					builder.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
					if (!builder.Build(chain[0].Certificate))
						throw new CertificateException("Trust anchor for certification path not found.");
				}
			}
		}
	}

	public class SSLSocketFactory : Java.Lang.Object
	{
		internal SSLSocketFactory(ITrustManager[] trustManagers)
		{
			TrustManagers = trustManagers;
		}

		internal ITrustManager[] TrustManagers { get; }
	}

	public class SSLContext : Java.Lang.Object
	{
		ITrustManager[] m_TrustManagers;

		SSLContext()
		{
		}

		public static SSLContext GetInstance(string protocol)
		{
			switch (protocol)
			{
				case "TLS":
				case "TLSv1.2":
				case "TLSv1.3":
					return new SSLContext();
				default:
					throw new NoSuchAlgorithmException(protocol + " SSLContext not available");
			}
		}

		public void Init(IKeyManager[] km, ITrustManager[] tm, SecureRandom random)
		{
			// A null trust manager array throws here, while Java's SSLContext falls back to the
			// installed default trust managers; the key managers and random source are ignored, so
			// no client certificate is ever offered.
			m_TrustManagers = tm ?? throw new ArgumentNullException(nameof(tm));
		}

		public SSLSocketFactory SocketFactory
		{
			get
			{
				if (m_TrustManagers == null) throw new Java.Lang.Exception("SSLContext is not initialized");
				return new SSLSocketFactory(m_TrustManagers);
			}
		}
	}

	public class HttpsURLConnection : Java.Lang.Object
	{
		public static IHostnameVerifier DefaultHostnameVerifier { get; } = new DnsNameVerifier();

		/// <summary>Matches the host against the peer certificate's DNS name ("*.example" covers one label).</summary>
		sealed class DnsNameVerifier : Java.Lang.Object, IHostnameVerifier
		{
			public bool Verify(string hostname, ISSLSession session)
			{
				var peer = session?.GetPeerCertificates()?.FirstOrDefault();
				// Only one DNS name is compared, the first one GetNameInfo gives, whereas
				// Android's verifier checks every subject alternative name in the certificate.
				var name = peer?.Certificate.GetNameInfo(X509NameType.DnsName, false);
				if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(hostname)) return false;
				if (name.StartsWith("*.", StringComparison.Ordinal))
				{
					var dot = hostname.IndexOf('.');
					return dot > 0 && string.Equals(hostname.Substring(dot), name.Substring(1), StringComparison.OrdinalIgnoreCase);
				}
				return string.Equals(hostname, name, StringComparison.OrdinalIgnoreCase);
			}
		}
	}
}
