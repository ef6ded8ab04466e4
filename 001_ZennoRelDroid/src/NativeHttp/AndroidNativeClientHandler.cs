using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Java.Net;

using Square.OkHttp;
using MediaType = System.Net.Http.Headers.MediaTypeHeaderValue;
using JavaIOException = Java.IO.IOException;
using JavaException = Java.Lang.Exception;
using Java.Security;
using Java.Lang;
using Android.Runtime;

namespace ZennoRel.Droid.NativeHttp
{
	/// <summary>
	/// Turns OkHttp's asynchronous callback into a Task. TrySet means a second callback is ignored
	/// instead of throwing.
	/// </summary>
	public class OkTaskCallback : Java.Lang.Object, ICallback
	{
		public Task<Response> Task => m_Tcs.Task;

		readonly TaskCompletionSource<Response> m_Tcs = new TaskCompletionSource<Response>();

		public void OnFailure(Request p0, JavaIOException p1)
		{
			// A failed host-name check is recognised only by this exact message text. It becomes a
			// WebException with TrustFailure status so callers can tell it from other I/O errors.
			// Any other wording falls through to the plain Java exception.
			if (p1.Message == "'" + p0.Url().Host + "' was not verified")
			{
				m_Tcs.TrySetException(new WebException(p1.LocalizedMessage, WebExceptionStatus.TrustFailure));
				return;
			}

			m_Tcs.TrySetException(p1);
		}

		public void OnResponse(Response p0)
		{
			m_Tcs.TrySetResult(p0);
		}
	}

	/// <summary>
	/// Passes every check to the platform's default X509 trust manager.
	/// </summary>
	public class TrustManager : Java.Lang.Object, Javax.Net.Ssl.IX509TrustManager
	{
		readonly Javax.Net.Ssl.IX509TrustManager m_DefaultTrustManager = CreateDefaultTrustManager();

		static Javax.Net.Ssl.IX509TrustManager CreateDefaultTrustManager()
		{
			var factory = Javax.Net.Ssl.TrustManagerFactory.GetInstance(Javax.Net.Ssl.TrustManagerFactory.DefaultAlgorithm);
			// A null KeyStore makes the factory use the system's installed certificates.
			factory.Init((KeyStore)null);
			return factory.GetTrustManagers()[0].JavaCast<Javax.Net.Ssl.IX509TrustManager>();
		}

		public void CheckClientTrusted(Java.Security.Cert.X509Certificate[] certs, string authType)
		{
			m_DefaultTrustManager.CheckClientTrusted(certs, authType);
		}

		public void CheckServerTrusted(Java.Security.Cert.X509Certificate[] chain, string authType)
		{
			m_DefaultTrustManager.CheckServerTrusted(chain, authType);
		}

		public Java.Security.Cert.X509Certificate[] GetAcceptedIssuers()
		{
			return m_DefaultTrustManager.GetAcceptedIssuers();
		}
	}

	public class UnsafeOkHttpClient
	{
		public OkHttpClient Client
		{
			get
			{
				// Every read builds a new client with its own SSL context.
				return CreateClient();
			}
		}

		OkHttpClient CreateClient()
		{
			TrustManager[] trustManagers = new TrustManager[]
			{
				new TrustManager ()
			};

			// Allows TLS v1.2
			var sslContext = Javax.Net.Ssl.SSLContext.GetInstance(TlsVersion.Tls12.JavaName());
			sslContext.Init(null, trustManagers, new SecureRandom());
			var sslSocketFactory = sslContext.SocketFactory;

			var client = new OkHttpClient();
			client.SetSslSocketFactory(sslSocketFactory);
			// Host names are checked by the platform's default verifier.
			client.SetHostnameVerifier(new UnsafeVerifier());

			return client;
		}
	}

	public class UnsafeVerifier : Java.Lang.Object, Javax.Net.Ssl.IHostnameVerifier
	{
		public bool Verify(string hostname, Javax.Net.Ssl.ISSLSession session)
		{
			return Javax.Net.Ssl.HttpsURLConnection.DefaultHostnameVerifier.Verify(hostname, session);
		}
	}
}
