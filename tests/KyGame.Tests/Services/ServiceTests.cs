/*
 * Tests the network services against the local HTTP server that ServiceTest starts and points
 * KYGAME_SERVER at: activation, the share id, OTA stage bundle downloads and the usage report.
 * Most tests run the player through PlayerTests.Run with the "services" resources and an option
 * per service. They then compare the player's printed output with what Server recorded: each
 * request's path, content type, body, reply and status, and each report's named parts. The rest
 * drive the components directly and wait with Until, which steps frames and fails after ten
 * seconds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

namespace KyGame.Tests;

public class ServiceTests : ServiceTest
{
	/// <summary>
	/// Input file for the player's --input option, looked up beside the test assembly under
	/// Prefabs/services.
	/// </summary>
	static string InputFile(string file)
	{
		return Path.Combine(AppContext.BaseDirectory, "Prefabs", "services", file);
	}

	[Fact]
	public void TheActivationServerRefusesATypedCodeHoldingSuccessAndThePurchaseStaysOff()
	{
		string output = PlayerTests.Run(0, "--resources", "services", "--activation", "--input", InputFile("activation.txt"), "--frames", "120", "menu");

		// Single also fails if the activation screen sent more than one request.
		StandInServer.Request request = Server.Requests.Single();
		Assert.Equal("/web002/kys/s/api/activity/activate", request.Path);
		Assert.Equal("application/json", request.ContentType);
		Assert.Equal("{\"protocol\":\"0.1\",\"data\":{\"user_identity\":\"USER_IDENTITY_PLACEHOLDER\",\"activity\":{\"serial_number\":\"1success2\"}}}", request.Body);
		Assert.DoesNotContain("1success2", request.Reply);
		// Although the typed serial holds "success", the player reports activation False and
		// purchased False, and the menu's KyScene stays enabled.
		Assert.Contains("activation: False\n", output);
		Assert.EndsWith("menu(Clone) active (0, 0, 0)\npurchased: False\n", output);
		Assert.True(Current<KyScene>().enabled);
		IAPManager iap = Current<IAPManager>();
		// The flag that only a success reply stores is what hasPurchased reads.
		EncryptedPlayerPrefs.SetInt(IAPManager.IAP_KEY, IAPManager.PURCHASED);
		Assert.True(iap.hasPurchased());
	}

	[Fact]
	public void AWeiboShareFetchesANewIdAndPacksTheScores()
	{
		string output = PlayerTests.Run(0, "--resources", "services", "--share", "1", "2", "34,7,12,5,3", "--input", InputFile("share.txt"), "--frames", "120", "menu");

		StandInServer.Request request = Server.Requests.Single();
		Assert.Equal("/api/identity/create/", request.Path);
		Assert.Equal("application/json", request.ContentType);
		Assert.Contains("\"identity\":\"" + SystemInfo.deviceUniqueIdentifier + "\"", request.Body);
		// The printed share id must be the one Server.Users stored for this device. The score code
		// after it is compared verbatim, so any change to how the scores are packed changes the
		// expected line.
		Assert.Contains("share id: " + Server.Users[SystemInfo.deviceUniqueIdentifier] + "\n", output);
		Assert.Contains("score code: 00B79FD5002DF5A7122A0F25&sns=weibo&os=web\n", output);
	}

	[Fact]
	public void GetIdAnswersASavedPhoneIdWithoutARequest()
	{
		// With a saved PhoneID the callback runs during StartCoroutine, before any frame. The 200
		// ms sleep gives any request time to reach the server, so the Empty check means something.
		KySaveData.PrefsData.PhoneID = "saved";
		string id = null;
		new GameObject("share").AddComponent<FbWeibo>().StartCoroutine(FbWeibo.GetID(0, new int[5], 0, "fb", (s, i) => id = i));

		Assert.Equal("saved", id);
		Thread.Sleep(200);
		Assert.Empty(Server.Requests);
	}

	[Fact]
	public void GetIdAnswersFailureToAReplyThatIsNoJson()
	{
		// A second listener on another free port answers one request with HTML, and KYGAME_SERVER
		// is turned to it; Dispose clears the variable after the test.
		int port = FreePort();
		using HttpListener page = new HttpListener();
		page.Prefixes.Add("http://127.0.0.1:" + port + "/");
		page.Start();
		page.BeginGetContext(result =>
		{
			HttpListenerResponse response = page.EndGetContext(result).Response;
			response.OutputStream.Write(Encoding.UTF8.GetBytes("<html>busy</html>"));
			response.Close();
		}, null);
		Environment.SetEnvironmentVariable("KYGAME_SERVER", "http://127.0.0.1:" + port);
		bool? success = null;
		new GameObject("share").AddComponent<FbWeibo>().StartCoroutine(FbWeibo.GetID(0, new int[5], 0, "fb", (s, i) => success = s));

		Until(() => success != null);
		Assert.False(success);
	}

	[Fact]
	public void ADownloadThatFoundNothingCanBeRetriedOnceTheBundleIsThere()
	{
		StageDownloadManager manager = new GameObject("ota").AddComponent<StageDownloadManager>();
		List<string> raised = new List<string>();
		downloadEventHandlers done = name => raised.Add(name);
		// handler is static, so the finally removes the subscription to keep it from firing in
		// later tests.
		StageDownloadManager.handler += done;
		try
		{
			manager.download("s1");
			Until(() => raised.Count == 1);
			// A missing bundle is still announced; the manager holds null for it.
			Assert.Null(manager.getOtaStageAssetBundle("s1"));
			Directory.CreateDirectory(Path.Combine(BundleDir, "s1"));
			File.WriteAllBytes(Path.Combine(BundleDir, "s1", "bundle_stage.unity3d"), new byte[] { 1, 2, 3 });
			manager.download("s1");
			Until(() => raised.Count == 2);
		}
		finally
		{
			StageDownloadManager.handler -= done;
		}

		Assert.Equal(new[] { "s1", "s1" }, raised);
		Assert.Equal(new byte[] { 1, 2, 3 }, manager.getOtaStageAssetBundle("s1").bytes);
		// The first download got 404 and the retry got 200.
		Assert.Equal(new[] { 404, 200 }, Server.Requests.Select(r => r.Status));
	}

	[Fact]
	public void ADownloadedBundleIsHandedOutByName()
	{
		Directory.CreateDirectory(Path.Combine(BundleDir, "s1"));
		File.WriteAllBytes(Path.Combine(BundleDir, "s1", "bundle_stage.unity3d"), new byte[] { 1, 2, 3 });

		// The printed 3 is the bundle's byte count.
		Assert.Contains("downloaded s1: 3\n", PlayerTests.Run(0, "--resources", "services", "--download", "s1", "menu"));
		Assert.Equal(200, Server.Requests.Single().Status);
	}

	[Fact]
	public void PurchasedSendsOneReportAndItsReplyHoldsBackNormal()
	{
		PlayerTests.Run(0, "--resources", "services", "--report", "3", "menu");

		Dictionary<string, byte[]> report = Server.Reports.Single();
		// Ordinal sorting keeps the order of the part names independent of culture.
		Assert.Equal(new[] { "RecordGameData", "RecordSystem", "RecordUserLog", "information" }, report.Keys.OrderBy(k => k, System.StringComparer.Ordinal));
		string info = Encoding.UTF8.GetString(report["information"]);
		Assert.StartsWith("uuid = " + PlayerPrefs.GetString("uuid") + " \ngame = 01 \n", info);
		Assert.EndsWith("dataLen = 0 \nallClear = 0 \n", info);
		Assert.Equal(new byte[1], report["RecordSystem"]);
		// The server's reply is saved as launch_time.
		Assert.Equal(Server.Requests.Single().Reply, PlayerPrefs.GetString("launch_time"));

		Reporter reporter = new Reporter();
		reporter.addEvent(Reporter.NORMAL, false);
		Thread.Sleep(300);
		reporter.updateCheck();
		// The NORMAL event afterwards sends nothing, so the request count stays at one.
		Assert.Single(Server.Requests);
	}

	[Fact]
	public void AReportAfterHalfAnHourOfPlayIsSent()
	{
		// Advances the clock by 2400 seconds, 40 minutes, past half an hour of play.
		Engine.Step(40 * 60);
		Reporter reporter = new Reporter();
		reporter.addEvent(Reporter.PURCHASED, false);

		Until(() => Server.Reports.Count > 0);
	}
}
