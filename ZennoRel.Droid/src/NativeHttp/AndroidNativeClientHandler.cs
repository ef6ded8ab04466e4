/*
 * Provides an HttpMessageHandler that sends HttpClient requests through OkHttp. SendAsync converts
 * the HttpRequestMessage into an OkHttp request and enqueues it with OkTaskCallback, which turns
 * the asynchronous callback into an awaitable Task. The response is then mapped back into an
 * HttpResponseMessage. The client is built with a TLS 1.2 socket factory that passes trust checks
 * to the platform's default trust manager and hostname checks to the platform's default verifier.
 */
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
	/// Completes its Task from whichever OkHttp callback fires first; the TrySet calls ignore any
	/// later outcome.
	/// </summary>
	public class OkTaskCallback : Java.Lang.Object, ICallback
	{
		public Task<Response> Task => m_Tcs.Task;

		readonly TaskCompletionSource<Response> m_Tcs = new TaskCompletionSource<Response>();

		public void OnFailure(Request request, JavaIOException exception)
		{
			// A message of the form 'host' was not verified (for example 'api.example' was not
			// verified, for host api.example) becomes a WebException with TrustFailure status.
			// Other I/O errors are passed on unchanged.
			if (exception.Message == "'" + request.Url().Host + "' was not verified")
			{
				m_Tcs.TrySetException(new WebException(exception.LocalizedMessage, WebExceptionStatus.TrustFailure));
				return;
			}

			m_Tcs.TrySetException(exception);
		}

		public void OnResponse(Response response)
		{
			m_Tcs.TrySetResult(response);
		}
	}

	/// <summary>
	/// Passes every check to the platform's default X509 trust manager, so certificates are judged
	/// as the system would judge them.
	/// </summary>
	public class TrustManager : Java.Lang.Object, Javax.Net.Ssl.IX509TrustManager
	{
		readonly Javax.Net.Ssl.IX509TrustManager m_DefaultTrustManager = CreateDefaultTrustManager();

		static Javax.Net.Ssl.IX509TrustManager CreateDefaultTrustManager()
		{
			var factory = Javax.Net.Ssl.TrustManagerFactory.GetInstance(Javax.Net.Ssl.TrustManagerFactory.DefaultAlgorithm);
			// A null KeyStore makes the factory use the system's default trusted certificates.
			factory.Init((KeyStore)null);
			// The first manager from the default factory is the one used for all three checks.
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
				// Each read builds a new client with its own SSL context.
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
			// A null key manager array means no client certificate is offered.
			sslContext.Init(null, trustManagers, new SecureRandom());
			var sslSocketFactory = sslContext.SocketFactory;

			var client = new OkHttpClient();
			client.SetSslSocketFactory(sslSocketFactory);
			// Each host check goes to the platform default verifier, so a host mismatch fails the
			// call.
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

	/// <summary>
	/// Sends each request through OkHttp on a client of its own (UnsafeOkHttpClient), and turns
	/// OkHttp's response into an HttpResponseMessage. Cancelling the request cancels the call.
	/// </summary>
	public class AndroidNativeClientHandler : HttpMessageHandler
	{
		/// <summary>
		/// One client per handler instance, shared by every request that handler sends.
		/// </summary>
		readonly OkHttpClient m_Client = new UnsafeOkHttpClient().Client;

		protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, System.Threading.CancellationToken cancellationToken)
		{
			// The method is upper-cased so that the POST/PUT/PATCH check below and OkHttp see the
			// same name; "post" becomes "POST".
			var method = request.Method.Method.ToUpperInvariant();
			RequestBody body = null;
			if (request.Content != null)
			{
				// The whole body is buffered in memory. A missing Content-Type gives an OkHttp
				// body with no media type.
				var bytes = await request.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
				var contentType = request.Content.Headers.ContentType;
				body = RequestBody.Create(contentType == null ? null : Square.OkHttp.MediaType.Parse(contentType.ToString()), bytes);
			}
			else if (method == "POST" || method == "PUT" || method == "PATCH")
			{
				// OkHttp requires a body for these methods; an empty one stands for none.
				body = RequestBody.Create(null, new byte[0]);
			}

			var builder = new Request.Builder()
				.Url(request.RequestUri.AbsoluteUri)
				.Method(method, body);

			foreach (var header in request.Headers)
				builder.AddHeader(header.Key, string.Join(", ", header.Value));

			if (request.Content != null)
			{
				foreach (var header in request.Content.Headers)
				{
					// The body already carries its type and length.
					if (header.Key == "Content-Type" || header.Key == "Content-Length")
						continue;
					builder.AddHeader(header.Key, string.Join(", ", header.Value));
				}
			}

			// Stops before any network work if the token is already cancelled.
			cancellationToken.ThrowIfCancellationRequested();

			var call = m_Client.NewCall(builder.Build());
			var callback = new OkTaskCallback();
			Response response;
			// Cancelling the token cancels the OkHttp call. Disposing the registration after the
			// await keeps a late cancel from reaching a finished call.
			using (cancellationToken.Register(() => call.Cancel()))
			{
				call.Enqueue(callback);
				try
				{
					response = await callback.Task.ConfigureAwait(false);
				}
				catch (JavaIOException) when (cancellationToken.IsCancellationRequested)
				{
					throw new OperationCanceledException(cancellationToken);
				}
			}

			var message = new HttpResponseMessage((HttpStatusCode)response.Code())
			{
				RequestMessage = request,
				ReasonPhrase = response.Message(),
				Content = new ByteArrayContent(response.Body()?.Bytes() ?? new byte[0])
			};

			var headers = response.Headers();
			foreach (var name in headers.Names())
			{
				var values = headers.Values(name);
				// Headers that the response collection rejects, such as Content-Type, are added to
				// the content headers instead.
				if (!message.Headers.TryAddWithoutValidation(name, values))
					message.Content.Headers.TryAddWithoutValidation(name, values);
			}

			return message;
		}
	}
}
