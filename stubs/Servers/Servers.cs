// Stand-in for the remote services the game calls (not their code), on 127.0.0.1: the activation (licence) server,
// the score service's identity server, the usage-report recorder and the stage-bundle download server, at the
// paths the game uses. Point the game at it with KYGAME_SERVER=http://127.0.0.1:PORT.
// Start: dotnet run --project stubs/Servers -- PORT [BUNDLE_DIR]
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

public class StandInServer
{
	/// <summary>How long the recorder makes a device wait before its next report.</summary>
	public const long UploadIntervalMs = 24L * 60 * 60 * 1000;

	/// <summary>One request as it arrived, and the reply.</summary>
	public class Request
	{
		public string Method, Path, ContentType, Body;
		public int Status;
		public string Reply;
	}

	/// <summary>Every request received, in order.</summary>
	public readonly ConcurrentQueue<Request> Requests = new ConcurrentQueue<Request>();
	/// <summary>The recorder's kept reports: part name to content.</summary>
	public readonly ConcurrentQueue<Dictionary<string, byte[]>> Reports = new ConcurrentQueue<Dictionary<string, byte[]>>();
	/// <summary>The identity server's users: device identity to user id.</summary>
	public readonly ConcurrentDictionary<string, string> Users = new ConcurrentDictionary<string, string>();
	/// <summary>Where each request and reply is written, if anywhere.</summary>
	public TextWriter Log;

	readonly string mBundleDir;
	readonly WebApplication mApp;

	public StandInServer(int port, string bundleDir)
	{
		mBundleDir = bundleDir;
		WebApplicationBuilder builder = WebApplication.CreateSlimBuilder();
		builder.Logging.ClearProviders();
		builder.WebHost.UseUrls("http://127.0.0.1:" + port);
		mApp = builder.Build();
		mApp.MapPost("/web002/kys/s/api/activity/activate", (Func<HttpContext, Task>)Activate);
		mApp.MapPost("/api/identity/create/", (Func<HttpContext, Task>)CreateIdentity);
		mApp.MapPost("/cerberus/recorder/ios/", (Func<HttpContext, Task>)Record);
		mApp.MapGet("/demo/level_bundles/{name}/bundle_stage.unity3d", (Func<HttpContext, Task>)Bundle);
	}

	public void Start() { mApp.StartAsync().Wait(); }

	public void Stop() { mApp.StopAsync().Wait(); }

	/// <summary>
	/// The licence server: it holds no valid code, so it refuses every serial number it is sent, with a reply that
	/// carries nothing of the request.
	/// </summary>
	async Task Activate(HttpContext context)
	{
		string body = await ReadBody(context);
		string serial = null;
		try
		{
			serial = JsonDocument.Parse(body).RootElement.GetProperty("data").GetProperty("activity").GetProperty("serial_number").GetString();
		}
		catch (Exception) { }
		object reply = serial == null
			? new { protocol = "0.1", action = "activate", result = "fail", error = "bad_request", cause = "no serial_number" }
			: new { protocol = "0.1", action = "activate", result = "fail", error = "invalid_serial", cause = "the serial number is not valid" };
		await Answer(context, body, serial == null ? 400 : 200, JsonSerializer.Serialize(reply));
	}

	/// <summary>
	/// The identity server: gives the device named in the request its user id, made on its first request.
	/// </summary>
	async Task CreateIdentity(HttpContext context)
	{
		string body = await ReadBody(context);
		string device = null;
		try
		{
			device = JsonDocument.Parse(body).RootElement.GetProperty("device").GetProperty("identity").GetString();
		}
		catch (Exception) { }
		if (string.IsNullOrEmpty(device))
		{
			await Answer(context, body, 400, JsonSerializer.Serialize(new { protocol = "0.2", action = "create", result = "fail", error = "bad_request", cause = "no device identity" }));
			return;
		}
		string id = Users.GetOrAdd(device, d => Guid.NewGuid().ToString("N"));
		await Answer(context, body, 200, JsonSerializer.Serialize(new { protocol = "0.2", action = "create", result = "success", data = new { user = new { id } } }));
	}

	/// <summary>
	/// The usage recorder: keeps the multipart report and answers the next allowed upload time, in ms since 1970.
	/// </summary>
	async Task Record(HttpContext context)
	{
		if (!context.Request.HasFormContentType)
		{
			await Answer(context, await ReadBody(context), 400, "not a form");
			return;
		}
		IFormCollection form = await context.Request.ReadFormAsync();
		Dictionary<string, byte[]> report = new Dictionary<string, byte[]>();
		StringBuilder shown = new StringBuilder();
		foreach (KeyValuePair<string, Microsoft.Extensions.Primitives.StringValues> field in form)
		{
			report[field.Key] = Encoding.UTF8.GetBytes(field.Value.ToString());
		}
		foreach (IFormFile file in form.Files)
		{
			MemoryStream content = new MemoryStream();
			await file.CopyToAsync(content);
			report[file.Name] = content.ToArray();
		}
		foreach (KeyValuePair<string, byte[]> part in report)
		{
			shown.Append("[" + part.Key + ", " + part.Value.Length + " bytes] " + Encoding.UTF8.GetString(part.Value).Replace("\0", "\\0") + "\n");
		}
		Reports.Enqueue(report);
		await Answer(context, shown.ToString(), 200, (DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() + UploadIntervalMs).ToString());
	}

	/// <summary>
	/// The download server: the stage's bundle file from the bundle folder, or 404.
	/// </summary>
	async Task Bundle(HttpContext context)
	{
		string file = mBundleDir == null ? null : Path.Combine(mBundleDir, (string)context.Request.RouteValues["name"], "bundle_stage.unity3d");
		if (file == null || !File.Exists(file))
		{
			await Answer(context, "", 404, "not found");
			return;
		}
		byte[] bytes = File.ReadAllBytes(file);
		Keep(context, "", 200, bytes.Length + " bytes");
		context.Response.ContentType = "application/octet-stream";
		await context.Response.Body.WriteAsync(bytes);
	}

	static async Task<string> ReadBody(HttpContext context)
	{
		return await new StreamReader(context.Request.Body, Encoding.UTF8).ReadToEndAsync();
	}

	async Task Answer(HttpContext context, string body, int status, string reply)
	{
		Keep(context, body, status, reply);
		context.Response.StatusCode = status;
		await context.Response.WriteAsync(reply);
	}

	void Keep(HttpContext context, string body, int status, string reply)
	{
		Request r = new Request { Method = context.Request.Method, Path = context.Request.Path, ContentType = context.Request.ContentType, Body = body, Status = status, Reply = reply };
		Requests.Enqueue(r);
		if (Log != null)
		{
			Log.WriteLine(r.Method + " " + r.Path + " (" + r.ContentType + ")\n" + r.Body + "\n-> " + r.Status + " " + r.Reply + "\n");
		}
	}

	public static void Main(string[] args)
	{
		StandInServer server = new StandInServer(int.Parse(args[0]), args.Length > 1 ? args[1] : null);
		server.Log = Console.Out;
		server.Start();
		Console.WriteLine("listening on http://127.0.0.1:" + args[0]);
		server.mApp.WaitForShutdown();
	}
}
