/*
 * Checks two Android-side helpers against real I/O. The HTTP test maps a made-up host name to a
 * loopback TCP listener through DeviceHost.Hosts, sends one request with
 * AndroidNativeClientHandler and reads back an echo of what reached the socket. The crop test
 * writes a PNG to a temp file and decodes the bytes that AndroidCropImage returns. The
 * "DeviceHost" collection keeps these tests from running alongside other tests that change
 * DeviceHost's shared settings.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Android.App;
using SkiaSharp;
using Xunit;
using ZennoRel.Droid.Helpers;
using ZennoRel.Droid.NativeHttp;

namespace ZennoRel.Tests
{
	/// <summary>The Android head's HTTP handler (over the OkHttp stand-in) and its photo crop.</summary>
	[Collection("DeviceHost")]
	public class DroidHelpersTests
	{
		[Fact]
		public async Task NativeClientHandler_SendsTheRequestToTheMappedHost_AndReturnsTheResponse()
		{
			// Port 0 lets the operating system pick a free port, which is read back from
			// LocalEndpoint when the host mapping is built.
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			try
			{
				// The request names the example host; this mapping sends it to the listener, and
				// the removal in finally keeps the mapping from leaking into later tests.
				DeviceHost.Hosts["api.droid-test.example"] = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
				// A one-request HTTP/1.1 server that answers with what it was sent.
				var served = Task.Run(async () =>
				{
					using (var connection = await listener.AcceptTcpClientAsync())
					using (var stream = connection.GetStream())
					{
						var received = new StringBuilder();
						var buffer = new byte[4096];
						int length = -1;
						// Reads until the headers are in and the body is complete. While length is
						// -1 the headers are not yet seen; after that, the loop ends once the text
						// reaches the blank line's index plus 4 plus Content-Length. For the body
						// {"id":7} the header says 8, so reading stops 8 characters past the blank
						// line.
						while (length < 0 || received.Length < received.ToString().IndexOf("\r\n\r\n") + 4 + length)
						{
							received.Append(Encoding.ASCII.GetString(buffer, 0, await stream.ReadAsync(buffer, 0, buffer.Length)));
							var text = received.ToString();
							// Substring(15) skips "Content-Length:", and int.Parse accepts the
							// space left in front of the number.
							if (length < 0 && text.Contains("\r\n\r\n"))
								length = int.Parse(text.Split("\r\n").First(l => l.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase)).Substring(15));
						}
						var lines = received.ToString().Split("\r\n");
						// The body has no CRLF, so the last line is the whole body; the answer
						// echoes the request line, three headers and the body.
						var answer = string.Join(" | ", lines[0], lines.First(l => l.StartsWith("Host:")), lines.First(l => l.StartsWith("Authorization:")),
							lines.First(l => l.StartsWith("Content-Type:")), lines.Last());
						var head = "HTTP/1.1 201 Created\r\nContent-Type: text/plain\r\nX-Answer: yes\r\nContent-Length: " + answer.Length + "\r\nConnection: close\r\n\r\n";
						var bytes = Encoding.ASCII.GetBytes(head + answer);
						await stream.WriteAsync(bytes, 0, bytes.Length);
					}
				});

				using (var client = new HttpClient(new AndroidNativeClientHandler()))
				{
					var request = new HttpRequestMessage(HttpMethod.Post, "https://api.droid-test.example/api/v2/Member/Register?x=1")
					{
						Content = new StringContent("{\"id\":7}", Encoding.UTF8, "application/json")
					};
					request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", "abc");

					// Both waits are bounded, so a stuck handler or server fails the test instead
					// of hanging it.
					var response = await client.SendAsync(request).WaitAsync(TimeSpan.FromSeconds(30));
					await served.WaitAsync(TimeSpan.FromSeconds(30));

					Assert.Equal(HttpStatusCode.Created, response.StatusCode);
					Assert.Equal("yes", response.Headers.GetValues("X-Answer").Single());
					Assert.Equal("text/plain", response.Content.Headers.ContentType.MediaType);
					// The expected echo shows three things: the path and query are sent unchanged,
					// the Host header keeps the requested name rather than the loopback address,
					// and StringContent adds the charset.
					Assert.Equal("POST /api/v2/Member/Register?x=1 HTTP/1.1 | Host: api.droid-test.example | Authorization: Bearer abc"
						+ " | Content-Type: application/json; charset=utf-8 | {\"id\":7}", await response.Content.ReadAsStringAsync());
				}
			}
			finally
			{
				listener.Stop();
				DeviceHost.Hosts.Remove("api.droid-test.example");
			}
		}

		[Fact]
		public async Task CropImage_CutsTheCentredSquare_AsJpeg()
		{
			var path = Path.Combine(Path.GetTempPath(), "zennorel-crop-" + Guid.NewGuid().ToString("N") + ".png");
			try
			{
				// 400 x 300: the left and right 50 columns are red, the centre blue.
				using (var bitmap = new SKBitmap(400, 300))
				using (var canvas = new SKCanvas(bitmap))
				{
					canvas.Clear(SKColors.Red);
					// A 300-wide blue rectangle from x=50 leaves 50 red columns on each side, so
					// only the centred 300x300 square is all blue.
					canvas.DrawRect(SKRect.Create(50, 0, 300, 300), new SKPaint { Color = SKColors.Blue });
					using (var file = File.Create(path))
						bitmap.Encode(file, SKEncodedImageFormat.Png, 100);
				}

				var bytes = await new AndroidCropImage().CropImageFromOriginalToBytes(path);

				using (var codec = SKCodec.Create(new MemoryStream(bytes)))
				using (var cropped = SKBitmap.Decode(bytes))
				{
					Assert.Equal(SKEncodedImageFormat.Jpeg, codec.EncodedFormat);
					Assert.Equal(300, cropped.Width);
					Assert.Equal(300, cropped.Height);
					// Column 2 of the crop is column 52 of the original, inside the blue; a crop
					// taken from the left edge would read red here.
					var left = cropped.GetPixel(2, 150);
					Assert.True(left.Blue > 200 && left.Red < 60, "the crop starts inside the blue centre");
				}
				// A path that does not exist gives null rather than an exception.
				Assert.Null(await new AndroidCropImage().CropImageFromOriginalToBytes(path + ".missing"));
			}
			finally
			{
				File.Delete(path);
			}
		}
	}
}
