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
			var port = FreePort();
			using (var listener = new HttpListener())
			{
				listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
				listener.Start();
				DeviceHost.Hosts["api.droid-test.example"] = "http://127.0.0.1:" + port;
				var served = Task.Run(async () =>
				{
					var context = await listener.GetContextAsync();
					var body = new StreamReader(context.Request.InputStream).ReadToEnd();
					var answer = Encoding.UTF8.GetBytes(context.Request.HttpMethod + " " + context.Request.Url.PathAndQuery + " "
						+ context.Request.Headers["Authorization"] + " " + context.Request.ContentType + " " + body);
					context.Response.StatusCode = 201;
					context.Response.ContentType = "text/plain";
					context.Response.Headers["X-Answer"] = "yes";
					context.Response.OutputStream.Write(answer, 0, answer.Length);
					context.Response.Close();
				});

				using (var client = new HttpClient(new AndroidNativeClientHandler()))
				{
					var request = new HttpRequestMessage(HttpMethod.Post, "https://api.droid-test.example/api/v2/Member/Register?x=1")
					{
						Content = new StringContent("{\"id\":7}", Encoding.UTF8, "application/json")
					};
					request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", "abc");

					var response = await client.SendAsync(request);
					await served;

					Assert.Equal(HttpStatusCode.Created, response.StatusCode);
					Assert.Equal("yes", response.Headers.GetValues("X-Answer").Single());
					Assert.Equal("text/plain", response.Content.Headers.ContentType.MediaType);
					Assert.Equal("POST /api/v2/Member/Register?x=1 Bearer abc application/json; charset=utf-8 {\"id\":7}",
						await response.Content.ReadAsStringAsync());
				}
			}
		}

		[Fact]
		public async Task NativeClientHandler_FailsForAHostTheDeviceCannotResolve()
		{
			using (var client = new HttpClient(new AndroidNativeClientHandler()))
			{
				var error = await Assert.ThrowsAsync<Java.IO.IOException>(() => client.GetAsync("https://nowhere.droid-test.example/"));
				Assert.Contains("nowhere.droid-test.example", error.Message);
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
					var left = cropped.GetPixel(2, 150);
					Assert.True(left.Blue > 200 && left.Red < 60, "the crop starts inside the blue centre");
				}
				Assert.Null(await new AndroidCropImage().CropImageFromOriginalToBytes(path + ".missing"));
			}
			finally
			{
				File.Delete(path);
			}
		}

		static int FreePort()
		{
			var socket = new TcpListener(IPAddress.Loopback, 0);
			socket.Start();
			var port = ((IPEndPoint)socket.LocalEndpoint).Port;
			socket.Stop();
			return port;
		}
	}
}
