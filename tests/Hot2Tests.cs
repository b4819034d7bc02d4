/*
 * These tests cover the Hot2 layer: table and JSON configs, downloads, signed storage URLs, ad and
 * attribution managers, store links and the AES and MD5 helpers. Each test gets a new temporary
 * folder, which is handed to Hot2Host.UseFolder before anything is written. Config files are
 * written under the engine's Resources, persistent-data or streaming-assets paths, and then read
 * back through the game's API. Because configs are cached in static fields, the constructor clears
 * those caches and resets FileMode. Log messages are collected so tests can check what was logged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Hot2;
using UnityEngine;
using Xunit;

public class Hot2Tests : IDisposable
{
    const string Header = "参数,数值,说明\n";
    readonly List<string> logs = new List<string>();
    /// <summary>
    /// xUnit makes a new instance for every test, so each test gets its own directory; Dispose
    /// deletes it recursively.
    /// </summary>
    readonly string root = Directory.CreateTempSubdirectory("hot2-test-").FullName;

    public Hot2Tests()
    {
        Hot2Host.UseFolder(root);
        Hot2LoadAB2Config.FileMode = Hot2FileMode.PT;
        // Each named static cache is set to null so that no config loaded by an earlier test is
        // reused. If any of these fields is renamed, GetField returns null and the constructor
        // throws.
        foreach (string cache in new[] { "mLaunchConfig", "mSDKTokenConfig", "mWebConfig", "mFamilyConfig" })
            typeof(Hot2ConfigTool).GetField(cache, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        Application.logMessageReceived += OnLog;
    }

    public void Dispose()
    {
        Application.logMessageReceived -= OnLog;
        // FileMode is static, so a test that switches to HX mode must not leave it switched for
        // the next test.
        Hot2LoadAB2Config.FileMode = Hot2FileMode.PT;
        Directory.Delete(root, true);
    }

    void OnLog(string condition, string stackTrace, LogType type)
    {
        lock (logs)
            logs.Add(condition);
    }

    bool Logged(string text) { lock (logs) return logs.Any(l => l.Contains(text)); }

    /// <summary>
    /// This blocks until the UniTask finishes and returns its result, or rethrows its exception.
    /// </summary>
    static T Wait<T>(Cysharp.Threading.Tasks.UniTask<T> task) => task.GetAwaiter().GetResult();

    [Fact]
    public void ConfigReadsTheDownloadedCopyBeforeTheBundledOne()
    {
        // With no config file anywhere, every lookup gives an empty string and every switch reads
        // as off.
        Assert.Equal("", Hot2ConfigTool.GetLaunchConfig2Key("推广墙"));
        Assert.Equal("", Hot2ConfigTool.GetSDKTokenConfig2Key("ad"));
        Assert.Equal("", Hot2ConfigTool.GetWebConfig2Key("云服务项目名"));
        Assert.False(Hot2LoadConfig2Downloader.Config2IsGotoB() || Hot2LoadConfig2Downloader.Config2IsGotoUpdate() || Hot2LoadConfig2Downloader.Config2IsShowFamily());

        Hot2Host.WriteConfig(Application.resourcesPath, "LaunchConfig", Header + "推广墙,bundled,\r\n");
        Hot2ConfigTool.UpdateLaunchConfig();
        // The bundled copy is read once nothing has been downloaded. The key is looked up with
        // spaces around it, so the lookup must trim.
        Assert.Equal("bundled", Hot2ConfigTool.GetLaunchConfig2Key(" 推广墙 "));

        // A persistent-data copy, once written, must win over the bundled one. Its quoted field
        // holds a comma, doubled quotes and a line break, and its rows end in a plain newline.
        Hot2Host.WriteConfig(Application.persistentDataPath, "LaunchConfig", Header + "推广墙,downloaded,\"a, \"\"b\"\"\nc\"\n跳转B包,downloaded,\n");
        Hot2ConfigTool.UpdateLaunchConfig();
        LaunchConfig config = Hot2ConfigTool.GetLaunchConfig();
        Assert.Equal("downloaded", Hot2ConfigTool.GetLaunchConfig2Key("推广墙"));
        Assert.Equal("a, \"b\"\nc", config.Find_参数("推广墙").说明);
        Assert.Equal(2, config.FindAll_数值("downloaded").Count);
        Assert.Equal("", Hot2ConfigTool.GetLaunchConfig2Key("absent"));

        // The family config must be readable without an explicit update call.
        Hot2Host.WriteConfig(Application.persistentDataPath, "FamilyConfig", "名字,地址,Icon,类型,数值,描述\nA,com.a,a.png,game,1,first\nB,com.b,b.png,game,2,second\n");
        Assert.Equal("com.b", Hot2ConfigTool.GetFamilyList()[1].地址);
        Assert.Equal("a.png", Hot2ConfigTool.GetFamilyConfig().Find_名字("A").Icon);
    }

    [Fact]
    public void SwitchesTurnOnOnlyForTheOnValue()
    {
        // All three switches must read as on for the exact on value.
        Hot2Host.WriteConfig(Application.persistentDataPath, "LaunchConfig", Header + "跳转B包,开启,\n强制升级版本,开启,\n推广墙,开启,\n");
        Hot2ConfigTool.UpdateLaunchConfig();
        Assert.True(Hot2LoadConfig2Downloader.Config2IsGotoB() && Hot2LoadConfig2Downloader.Config2IsGotoUpdate() && Hot2LoadConfig2Downloader.Config2IsShowFamily());

        // A value for off, an empty value and a shortened form must all read as off.
        Hot2Host.WriteConfig(Application.persistentDataPath, "LaunchConfig", Header + "跳转B包,关闭,\n强制升级版本,,\n推广墙,开,\n");
        Hot2ConfigTool.UpdateLaunchConfig();
        Assert.False(Hot2LoadConfig2Downloader.Config2IsGotoB() || Hot2LoadConfig2Downloader.Config2IsGotoUpdate() || Hot2LoadConfig2Downloader.Config2IsShowFamily());
    }

    [Fact]
    public void JsonConfigsAndTokenDicer()
    {
        Hot2Host.WriteConfig(Application.persistentDataPath, "GameJson", "{\"greeting\":\"hello\"}");
        Assert.Equal("hello", Hot2ConfigTool.GetConfig("GameJson").GetValue("greeting"));

        Hot2Host.WriteConfig(Application.persistentDataPath, "MaxTokens", "{\"RVKey\":{\"tip\":\"rewarded\",\"key\":\"rv-1\"},\"IVKey\":{\"tip\":\"interstitial\",\"key\":\"iv-1\"}}");
        var dicer = new Hot2SDKTokenDicer();
        var token = new Hot2MaxToken();
        // Each entry's key value must go into the token field of the same name.
        dicer.UpdatetFields(token, "MaxTokens");
        Assert.Equal(("rv-1", "iv-1"), (token.RVKey, token.IVKey));
        Assert.Null(dicer.GetKey("absent"));
        Assert.True(Logged("读取配置的Key是空的: absent"));

        Hot2Host.WriteConfig(Application.persistentDataPath, "MaxTokens", "{\"RVKey\":{\"tip\":\"rewarded\",\"key\":\"rv-2\"}}");
        // Setting the same file name again must keep the cached value rv-1 even though the file
        // changed. A different name must load its own file.
        dicer.SetConfigFile("MaxTokens");
        Assert.Equal("rv-1", dicer.GetKey("RVKey"));
        Hot2Host.WriteConfig(Application.persistentDataPath, "OtherTokens", "{\"RVKey\":{\"tip\":\"rewarded\",\"key\":\"rv-3\"}}");
        dicer.SetConfigFile("OtherTokens");
        Assert.Equal("rv-3", dicer.GetKey("RVKey"));
    }

    [Fact]
    public void DownloadsSaveWhereTheyAreRead()
    {
        var progress = new List<(string, float)>();
        Hot2EventCenter.AddListener<string, float>(Hot2Download.Progress_Event, (key, value) => { lock (progress) progress.Add((key, value)); });
        Hot2Host.WriteConfig(Application.streamingAssetsPath, "WebConfig", Header + "云服务项目名,bucket-a,\n");
        // The file is copied from the streaming-assets copy, and its progress must reach 1 under
        // its relative path.
        Assert.True(Wait(Hot2LoadConfig2Downloader.DownloadFileConfig("WebConfig")));
        Assert.Equal("bucket-a", Hot2ConfigTool.GetWebConfig2Key("云服务项目名"));
        Assert.Contains(("Config/WebConfig.bytes", 1f), progress);

        // A failed download must leave no file behind.
        Assert.False(Wait(Hot2LoadConfig2Downloader.DownloadFileConfig("Missing")));
        Assert.False(File.Exists(Path.Combine(Application.persistentDataPath, "Config", "Missing.bytes")));

        string icons = Path.Combine(Application.streamingAssetsPath, "Android", "Icon");
        Directory.CreateDirectory(icons);
        // The stub Texture2D reads its size from the PNG header, so the 64 by 64 check depends on
        // this copied icon's header.
        File.Copy(Path.Combine(AppContext.BaseDirectory, "Icon.png"), Path.Combine(icons, "app.png"));
        Assert.True(Wait(Hot2LoadConfig2Downloader.DownloadIcon("app.png")));
        Texture2D icon = Wait(Hot2LoadConfig2Downloader.GetIcon("app.png"));
        Assert.Equal((64, 64), (icon.width, icon.height));
        Assert.Null(Wait(Hot2LoadConfig2Downloader.GetIcon("missing.png")));
    }

    [Fact]
    public void HxModeHashesConfigNamesOnDownloadAndRead()
    {
        Hot2LoadAB2Config.FileMode = Hot2FileMode.HX;
        Hot2Host.WriteConfig(Application.streamingAssetsPath, "LaunchConfig", Header + "推广墙,开启,\n");
        Assert.True(Wait(Hot2LoadConfig2Downloader.DownloadFileConfig("LaunchConfig")));
        // In HX mode the folder name and the file name are both passed through GetHXFileName. The
        // switch check proves the file is also read back in that mode.
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, Hot2AESTool.GetHXFileName("Config"), Hot2AESTool.GetHXFileName("LaunchConfig") + ".bytes")));
        Assert.True(Hot2LoadConfig2Downloader.Config2IsShowFamily());
    }

    [Fact]
    public void SignedUrlsCarryBucketRegionPathAndSignature()
    {
        Hot2Host.WriteConfig(Application.persistentDataPath, "WebConfig", Header + "云服务项目名,my-bucket,\n云服务地区名,eu-west-1,\n");
        // The credential scope is access key, UTC date, region, service and terminator, joined by
        // URL-encoded slashes (%2F).
        string scope = "YOUR_AWS_ACCESS_KEY_ID%2F" + DateTime.UtcNow.ToString("yyyyMMdd") + "%2Feu-west-1%2Fs3%2Faws4_request";
        string host = "https://my-bucket.s3.eu-west-1.amazonaws.com";
        // The paths cover three cases: a space becomes %20, é becomes its UTF-8 bytes %C3%A9,
        // platform URLs add Android, and version URLs add Application.version.
        var urls = new[]
        {
            (Hot2WebServer.Instance.GetRootUrl("Config/My file é.bytes"), "/Config/My%20file%20%C3%A9.bytes"),
            (Hot2WebServer.Instance.GetPlatformFolderUrl("Icon/a.png"), "/Android/Icon/a.png"),
            (Hot2WebServer.Instance.GetVersionUrl("b.bytes"), "/Android/1.0.0/b.bytes"),
        };
        foreach (var (url, path) in urls)
        {
            Assert.StartsWith(host + path + "?X-Amz-Algorithm=AWS4-HMAC-SHA256&X-Amz-Credential=" + scope + "&X-Amz-Date=", url);
            // The signature is 64 lowercase hex digits, which is a hex SHA-256 HMAC.
            Assert.Matches("&X-Amz-Expires=3600&X-Amz-SignedHeaders=host&X-Amz-Signature=[0-9a-f]{64}$", url);
        }

        // Across second changes, each url carries the date it was signed with: one signature a date.
        var signatures = new Dictionary<string, HashSet<string>>();
        // X-Amz-Date changes every second, so 2.5 seconds span at least two dates. Each date must
        // appear with exactly one signature, which shows that the date and the signature come from
        // the same instant.
        for (DateTime start = DateTime.UtcNow; DateTime.UtcNow - start < TimeSpan.FromSeconds(2.5);)
        {
            Match match = Regex.Match(Hot2WebServer.Instance.GetRootUrl("a.bytes"), "X-Amz-Date=(\\w+).*X-Amz-Signature=(\\w+)");
            signatures.TryAdd(match.Groups[1].Value, new HashSet<string>());
            signatures[match.Groups[1].Value].Add(match.Groups[2].Value);
        }
        Assert.All(signatures.Values, s => Assert.Single(s));
    }

    void WriteTokens(string tokens)
    {
        // Every token table starts with the adjustID row; it is then reloaded and the attribution
        // manager re-reads it.
        Hot2Host.WriteConfig(Application.persistentDataPath, "SDKTokenConfig", Header + "adjustID,app-token,\n" + tokens);
        Hot2ConfigTool.UpdateSDKTokenConfig();
        Hot2AdjustManager.Instance.InitConfig();
    }

    [Fact]
    public void AttributionEventsCarryParametersAndNeedAToken()
    {
        WriteTokens("stage_end,tok_end,\n");
        Hot2AdjustManager.Instance.SendStageStartEvent(3);
        Hot2AdjustManager.Instance.SendStageEndEvent(3, false);
        Assert.DoesNotContain(logs, l => l.EndsWith("{id=3}"));
        // The stage-start event has no token row, so nothing is tracked for it. The stage-end
        // event is tracked with next_stage_id 3 + 1 = 4 and with result=1 for a false flag.
        Assert.Contains(logs, l => Regex.IsMatch(l, @"^Adjust: tracked event tok_end \{id=3, next_stage_id=4, time=\d+, result=1\}$"));
    }

    [Fact]
    public void AdsCompleteOnceOrTimeOut()
    {
        WriteTokens("ad,tok_ad,\nmaxRV,rv-unit,\nmaxINT,int-unit,\n");
        int completed = 0, overTime = 0;
        Hot2AdsDATA Caller(string detail) => new Hot2AdsDATA { AdsDetail = detail, OnVideo_Completed = () => completed++, OnVideo_OverTime = () => overTime++ };
        bool initialized = false;
        Assert.Equal("rv-unit", Hot2MaxManager.Instance.GetMaxConfig(() => initialized = true).RVKey);
        Assert.True(initialized);
        // Before InitAdEvent, a rewarded ad cannot complete, so only the over-time callback runs:
        // (0, 1).
        Hot2MaxManager.Instance.ShowRV(Caller("none"));
        Assert.Equal((0, 1), (completed, overTime));

        Hot2MaxManager.Instance.InitAdEvent();
        Hot2MaxManager.Instance.ShowRV(Caller("rv"));
        Hot2MaxManager.Instance.ShowIV(Caller("iv"));
        // After init, the rewarded and the interstitial ad both complete, which brings completions
        // to 2. They are tracked with type 1 and type 0.
        Assert.Equal((2, 1), (completed, overTime));
        Assert.True(Logged("tracked event tok_ad {id=rv, type=1}") && Logged("tracked event tok_ad {id=iv, type=0}"));

        // The SDK fails a load while the caller's ad is on screen.
        int loads = 0;
        // Loading with an empty unit while the ad is shown makes the stub SDK fail a load. This
        // must count as over time, and a second load must follow within the 2.5-second sleep.
        Action<string, MaxSdkBase.AdInfo> failLoad = (unit, info) => MaxSdk.LoadRewardedAd("");
        Action<string, MaxSdkBase.AdInfo> countLoad = (unit, info) => loads++;
        MaxSdkCallbacks.Rewarded.OnAdDisplayedEvent += failLoad;
        MaxSdkCallbacks.Rewarded.OnAdLoadedEvent += countLoad;
        Hot2MaxManager.Instance.ShowRV(Caller("failed"));
        MaxSdkCallbacks.Rewarded.OnAdDisplayedEvent -= failLoad;
        Assert.Equal((2, 2, 1), (completed, overTime, loads));
        System.Threading.Thread.Sleep(2500);
        MaxSdkCallbacks.Rewarded.OnAdLoadedEvent -= countLoad;
        Assert.Equal(2, loads);

        // The user closes the rewarded ad before it rewards: no completion.
        MaxSdkCallbacks.Rewarded.ClosedBeforeReward = true;
        Hot2MaxManager.Instance.ShowRV(Caller("closed"));
        MaxSdkCallbacks.Rewarded.ClosedBeforeReward = false;
        Assert.Equal((2, 2), (completed, overTime));
    }

    [Fact]
    public void StoreLinksOpenTheAppPages()
    {
        Hot2StoreManager.GotoPlayStore();
        Hot2StoreManager.GotoFamilyPlayStore("Puzzle", "com.example.puzzle");
        // The app's own page and a family app's page must both be opened through OpenURL, which
        // the stub logs.
        Assert.True(Logged("OpenURL https://play.google.com/store/apps/details?id=com.example.bingo"));
        Assert.True(Logged("OpenURL https://play.google.com/store/apps/details?id=com.example.puzzle"));
    }

    [Fact]
    public void AesToolRoundTripsAndHashes()
    {
        string key = Hot2AESTool.GetAesKey();
        // The key is 16 characters; the round trips cover a string with a comma and CJK text, and
        // bytes that include 0 and 255.
        Assert.Equal(16, key.Length);
        Assert.Equal("config, 配置", Hot2AESTool.AesDecrypt(Hot2AESTool.AesEncrypt("config, 配置", key), key));
        Assert.Equal(new byte[] { 0, 1, 255 }, Hot2AESTool.AesDecrypt(Hot2AESTool.AesEncrypt(new byte[] { 0, 1, 255 }, key), key));
        Assert.Equal("text", Hot2AESTool.Decrypt(Hot2AESTool.Encrypt("text", "secret"), "secret"));
        Assert.Equal("900150983cd24fb0d6963f7d28e17f72", Hot2AESTool.GetMD5_32("abc"));
        // MD5("abc") is 900150983cd24fb0d6963f7d28e17f72. The 16-character form is its middle
        // characters 8 to 23, in upper case: 3CD24FB0D6963F7D.
        Assert.Equal("3CD24FB0D6963F7D", Hot2AESTool.MD5Encrypt16("abc"));
    }
}
