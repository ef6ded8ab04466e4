// Stand-in for Square.OkHttp (the OkHttp 2.x binding): the HTTP is done for real through
// System.Net.Http. The phone's name lookup is the device's hosts setting: a request's scheme, host
// and port are replaced by DeviceHost.Hosts[host] (its Host header keeps the name), and a host not in
// it cannot be resolved (IOException), so nothing leaves the machine. An https address is checked
// with the client's SSL socket factory (trust managers) and host name verifier, as OkHttp does.
// Redirects are handed back to the caller, not followed.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Runtime;
using Javax.Net.Ssl;
using JavaIOException = Java.IO.IOException;

namespace Square.OkHttp
{
	public interface ICallback : IJavaObject
	{
		void OnFailure(Request p0, JavaIOException p1);
		void OnResponse(Response p0);
	}

	public sealed class TlsVersion : Java.Lang.Object
	{
		readonly string m_JavaName;

		TlsVersion(string javaName)
		{
			m_JavaName = javaName;
		}

		public static TlsVersion Tls12 { get; } = new TlsVersion("TLSv1.2");

		public string JavaName() => m_JavaName;
	}

	public sealed class MediaType : Java.Lang.Object
	{
		readonly string m_Text;

		MediaType(string text)
		{
			m_Text = text;
		}

		/// <summary>Null when the text is not a media type.</summary>
		public static MediaType Parse(string @string)
		{
			return MediaTypeHeaderValue.TryParse(@string, out _) ? new MediaType(@string) : null;
		}

		public override string ToString() => m_Text;
	}

	public class RequestBody : Java.Lang.Object
	{
		RequestBody(MediaType contentType, byte[] content)
		{
			ContentType = contentType;
			Content = content;
		}

		internal MediaType ContentType { get; }

		internal byte[] Content { get; }

		public static RequestBody Create(MediaType contentType, byte[] content)
		{
			if (content == null) throw new ArgumentNullException(nameof(content));
			return new RequestBody(contentType, content);
		}
	}

	/// <summary>Header fields in order; names compare case-insensitively.</summary>
	public sealed class Headers : Java.Lang.Object
	{
		readonly List<KeyValuePair<string, string>> m_Fields;

		internal Headers(List<KeyValuePair<string, string>> fields)
		{
			m_Fields = fields;
		}

		internal IEnumerable<KeyValuePair<string, string>> Fields => m_Fields;

		public ICollection<string> Names() => new SortedSet<string>(m_Fields.Select(f => f.Key), StringComparer.OrdinalIgnoreCase);

		public IList<string> Values(string name) =>
			m_Fields.Where(f => string.Equals(f.Key, name, StringComparison.OrdinalIgnoreCase)).Select(f => f.Value).ToList();
	}

	public sealed class Request : Java.Lang.Object
	{
		Request(Builder builder)
		{
			Uri = builder.m_Uri;
			MethodName = builder.m_Method;
			Fields = new Headers(new List<KeyValuePair<string, string>>(builder.m_Headers));
			Content = builder.m_Body;
		}

		internal Uri Uri { get; }
		internal string MethodName { get; }
		internal Headers Fields { get; }
		internal RequestBody Content { get; }

		public Java.Net.URL Url() => new Java.Net.URL(Uri.AbsoluteUri);

		public class Builder : Java.Lang.Object
		{
			internal Uri m_Uri;
			internal string m_Method = "GET";
			internal RequestBody m_Body;
			internal readonly List<KeyValuePair<string, string>> m_Headers = new List<KeyValuePair<string, string>>();

			public Builder Url(string url)
			{
				if (!Uri.TryCreate(url, UriKind.Absolute, out var uri) || (uri.Scheme != "http" && uri.Scheme != "https"))
					throw new ArgumentException("unexpected url: " + url);
				m_Uri = uri;
				return this;
			}

			/// <summary>As OkHttp: POST, PUT and PATCH need a body; GET and HEAD take none.</summary>
			public Builder Method(string method, RequestBody body)
			{
				if (string.IsNullOrEmpty(method)) throw new ArgumentException("method == null || method.length() == 0");
				if (body != null && (method == "GET" || method == "HEAD"))
					throw new ArgumentException("method " + method + " must not have a request body.");
				if (body == null && (method == "POST" || method == "PUT" || method == "PATCH"))
					throw new ArgumentException("method " + method + " must have a request body.");
				m_Method = method;
				m_Body = body;
				return this;
			}

			public Builder AddHeader(string name, string value)
			{
				if (name == null || value == null) throw new ArgumentNullException(name == null ? nameof(name) : nameof(value));
				m_Headers.Add(new KeyValuePair<string, string>(name, value));
				return this;
			}

			public Request Build()
			{
				if (m_Uri == null) throw new InvalidOperationException("url == null");
				return new Request(this);
			}
		}
	}

	public sealed class ResponseBody : Java.Lang.Object
	{
		readonly byte[] m_Content;

		internal ResponseBody(byte[] content)
		{
			m_Content = content;
		}

		public byte[] Bytes() => m_Content;
	}

	public sealed class Response : Java.Lang.Object
	{
		readonly int m_Code;
		readonly string m_Message;
		readonly Headers m_Headers;
		readonly ResponseBody m_Body;

		internal Response(int code, string message, Headers headers, ResponseBody body)
		{
			m_Code = code;
			m_Message = message;
			m_Headers = headers;
			m_Body = body;
		}

		public int Code() => m_Code;

		public string Message() => m_Message;

		public Headers Headers() => m_Headers;

		public ResponseBody Body() => m_Body;
	}

	public class Call : Java.Lang.Object
	{
		const string OriginalHostKey = "okhttp.host";
		const string TlsFailureKey = "okhttp.tls";

		readonly OkHttpClient m_Client;
		readonly Request m_Request;
		readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
		int m_Executed;

		internal Call(OkHttpClient client, Request request)
		{
			m_Client = client;
			m_Request = request;
		}

		public void Cancel() => m_Cancel.Cancel();

		/// <summary>Runs the call off the calling thread; the callback gets the response or the failure.</summary>
		public void Enqueue(ICallback responseCallback)
		{
			if (Interlocked.Exchange(ref m_Executed, 1) == 1) throw new InvalidOperationException("Already Executed");
			DeviceHost.BeginWork();
			Task.Run(async () =>
			{
				try
				{
					Response response;
					try
					{
						response = await ExecuteAsync().ConfigureAwait(false);
					}
					catch (JavaIOException e)
					{
						responseCallback.OnFailure(m_Request, e);
						return;
					}
					responseCallback.OnResponse(response);
				}
				finally
				{
					DeviceHost.EndWork();
				}
			});
		}

		async Task<Response> ExecuteAsync()
		{
			var uri = m_Request.Uri;
			if (!DeviceHost.Hosts.TryGetValue(uri.Host, out var address))
				throw new JavaIOException("Unable to resolve host \"" + uri.Host + "\": No address associated with hostname");
			var target = new Uri(address);
			var sent = new UriBuilder(uri) { Scheme = target.Scheme, Host = target.Host, Port = target.Port }.Uri;

			using (var message = new HttpRequestMessage(new HttpMethod(m_Request.MethodName), sent))
			{
				message.Properties[OriginalHostKey] = uri.Host;
				message.Headers.Host = uri.IsDefaultPort ? uri.Host : uri.Host + ":" + uri.Port;
				var body = m_Request.Content;
				if (body != null)
					message.Content = new ByteArrayContent(body.Content);
				foreach (var field in m_Request.Fields.Fields)
				{
					if (!message.Headers.TryAddWithoutValidation(field.Key, field.Value))
						message.Content?.Headers.TryAddWithoutValidation(field.Key, field.Value);
				}
				if (body?.ContentType != null)
				{
					message.Content.Headers.Remove("Content-Type");
					message.Content.Headers.TryAddWithoutValidation("Content-Type", body.ContentType.ToString());
				}
				if (!message.Headers.Contains("User-Agent"))
					message.Headers.TryAddWithoutValidation("User-Agent", "okhttp/2.7.5");

				using (var timeout = CancellationTokenSource.CreateLinkedTokenSource(m_Cancel.Token))
				{
					// Every call gets one 30-second deadline in total, covering connecting,
					// sending and reading the whole body. OkHttp 2.x instead applies separate
					// connect, read and write timeouts, each 10 seconds by default, to each step.
					timeout.CancelAfter(TimeSpan.FromSeconds(30));
					try
					{
						using (var response = await m_Client.Http.SendAsync(message, timeout.Token).ConfigureAwait(false))
						{
							var content = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
							var fields = new List<KeyValuePair<string, string>>();
							foreach (var header in response.Headers.Concat(response.Content.Headers))
								fields.AddRange(header.Value.Select(value => new KeyValuePair<string, string>(header.Key, value)));
							return new Response((int)response.StatusCode, response.ReasonPhrase, new Headers(fields), new ResponseBody(content));
						}
					}
					catch (OperationCanceledException) when (m_Cancel.IsCancellationRequested)
					{
						throw new JavaIOException("Canceled");
					}
					catch (OperationCanceledException e)
					{
						throw new JavaIOException("timeout", e);
					}
					catch (HttpRequestException e)
					{
						if (message.Properties.TryGetValue(TlsFailureKey, out var tls))
							throw new JavaIOException((string)tls, e);
						throw new JavaIOException("Failed to connect to " + sent.Authority, e);
					}
				}
			}
		}

		/// <summary>The TLS check of an https address: trust managers, then the host name verifier.</summary>
		internal static bool CheckServer(OkHttpClient client, HttpRequestMessage message, X509Certificate2 certificate, X509Chain chain)
		{
			var host = (string)message.Properties[OriginalHostKey];
			var peer = chain.ChainElements.Cast<X509ChainElement>().Select(e => new Java.Security.Cert.X509Certificate(e.Certificate)).ToArray();
			if (peer.Length == 0) peer = new[] { new Java.Security.Cert.X509Certificate(certificate) };
			try
			{
				// Each trust manager is asked with the auth type fixed at "RSA". A real JSSE
				// handshake passes the key-exchange algorithm actually negotiated with the server.
				foreach (var manager in client.SslSocketFactory.TrustManagers.OfType<IX509TrustManager>())
					manager.CheckServerTrusted(peer, "RSA");
			}
			catch (Exception e)
			{
				message.Properties[TlsFailureKey] = "javax.net.ssl.SSLHandshakeException: " + e.Message;
				return false;
			}
			if (!client.HostnameVerifier.Verify(host, new Session(peer)))
			{
				message.Properties[TlsFailureKey] = "'" + host + "' was not verified";
				return false;
			}
			return true;
		}

		sealed class Session : Java.Lang.Object, ISSLSession
		{
			readonly Java.Security.Cert.X509Certificate[] m_Peer;

			public Session(Java.Security.Cert.X509Certificate[] peer)
			{
				m_Peer = peer;
			}

			public Java.Security.Cert.X509Certificate[] GetPeerCertificates() => m_Peer;
		}
	}

	public class OkHttpClient : Java.Lang.Object
	{
		readonly object m_Lock = new object();
		HttpClient m_Http;
		SSLSocketFactory m_SslSocketFactory;
		IHostnameVerifier m_HostnameVerifier;

		internal SSLSocketFactory SslSocketFactory => m_SslSocketFactory;

		internal IHostnameVerifier HostnameVerifier => m_HostnameVerifier;

		/// <summary>The connection pool, made at the first call with the settings then in force.</summary>
		internal HttpClient Http
		{
			get
			{
				lock (m_Lock)
				{
					if (m_Http != null) return m_Http;
					var handler = new HttpClientHandler
					{
						AllowAutoRedirect = false,
						UseCookies = false,
						UseProxy = false,
						AutomaticDecompression = System.Net.DecompressionMethods.GZip | System.Net.DecompressionMethods.Deflate,
						ServerCertificateCustomValidationCallback = (message, certificate, chain, errors) => Call.CheckServer(this, message, certificate, chain)
					};
					return m_Http = new HttpClient(handler) { Timeout = Timeout.InfiniteTimeSpan };
				}
			}
		}

		public OkHttpClient SetSslSocketFactory(SSLSocketFactory sslSocketFactory)
		{
			m_SslSocketFactory = sslSocketFactory;
			return this;
		}

		public OkHttpClient SetHostnameVerifier(IHostnameVerifier hostnameVerifier)
		{
			m_HostnameVerifier = hostnameVerifier;
			return this;
		}

		public Call NewCall(Request request) => new Call(this, request);
	}
}
