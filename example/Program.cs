using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BingoGame_A;
using Hot2;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Does the engine's part: builds the scene, runs frames, and taps as a person would.
/// </summary>
public static class Program
{
    /// <summary>
    /// 30 frames per simulated second.
    /// </summary>
    const float FrameTime = 1f / 30f;

    public static void Main()
    {
        // Each run gets a fresh temporary folder that serves as the persistent, streaming and
        // resources paths.
        Hot2Host.UseFolder(Directory.CreateTempSubdirectory("bingo-example-").FullName);
        string configs = Application.streamingAssetsPath;
        // Each config is CSV with a header row followed by parameter, value and description rows.
        // The third row's quoted description holds a comma, as a CSV field may.
        Hot2Host.WriteConfig(configs, "LaunchConfig", "参数,数值,说明\n跳转B包,关闭,jump to the B package\n强制升级版本,关闭,force an update\n推广墙,开启,\"our other apps, shown on a wall\"\n");
        Hot2Host.WriteConfig(configs, "SDKTokenConfig", "参数,数值,说明\nadjustID,exampleapptoken,attribution app\nopen,tok_open,app opened\nad,tok_ad,ad watched\nnoad,tok_noad,ad not shown\n"
            + "stage_start,tok_stage_start,stage started\nstage_end,tok_stage_end,stage ended\nmaxID,example-sdk-key,ad SDK key\nmaxRV,rv-unit,rewarded unit\nmaxINT,int-unit,interstitial unit\n");
        Hot2Host.WriteConfig(configs, "WebConfig", "参数,数值,说明\n云服务项目名,example-bucket,bucket\n云服务地区名,ap-southeast-1,region\n");
        Hot2Host.WriteConfig(configs, "FamilyConfig", "名字,地址,Icon,类型,数值,描述\nPuzzle,com.example.puzzle,puzzle.png,game,1,a puzzle game\nSolitaire,com.example.solitaire,solitaire.png,game,2,a card game\n");
        Directory.CreateDirectory(Path.Combine(configs, Hot2LoadAB2Config.Platform, "Icon"));
        // The icon is placed under StreamingAssets/Platform/Icon with the name that FamilyConfig's
        // first row gives. In the default PT file mode GetFileName leaves the platform folder name
        // unchanged, so this path matches GetPlatformFolderURL.
        File.Copy(Path.Combine(AppContext.BaseDirectory, "Icon.png"), Path.Combine(configs, Hot2LoadAB2Config.Platform, "Icon", "puzzle.png"));

        foreach (string name in new[] { "LaunchConfig", "SDKTokenConfig", "WebConfig", "FamilyConfig" })
            Console.WriteLine("DownloadFileConfig " + name + ": " + Hot2LoadConfig2Downloader.DownloadFileConfig(name).GetAwaiter().GetResult());
        Console.WriteLine("Config2IsGotoB: " + Hot2LoadConfig2Downloader.Config2IsGotoB());
        Console.WriteLine("Config2IsGotoUpdate: " + Hot2LoadConfig2Downloader.Config2IsGotoUpdate());
        Console.WriteLine("Config2IsShowFamily: " + Hot2LoadConfig2Downloader.Config2IsShowFamily());
        List<FamilyConfig.Row> family = Hot2ConfigTool.GetFamilyList();
        foreach (FamilyConfig.Row app in family)
            Console.WriteLine("Family app: " + app.名字 + " " + app.地址 + " " + app.Icon + " (" + app.描述 + ")");
        // family[0] is the Puzzle row written above, whose icon was copied in.
        Console.WriteLine("DownloadIcon " + family[0].Icon + ": " + Hot2LoadConfig2Downloader.DownloadIcon(family[0].Icon).GetAwaiter().GetResult());
        Texture2D icon = Hot2LoadConfig2Downloader.GetIcon(family[0].Icon).GetAwaiter().GetResult();
        Console.WriteLine("GetIcon " + family[0].Icon + ": " + (icon == null ? "none" : icon.width + "x" + icon.height));

        Hot2AdjustManager.Instance.InitConfig();
        Hot2AdjustManager.Instance.SendOpenEvent();
        Hot2MaxToken units = Hot2MaxManager.Instance.GetMaxConfig(() => Console.WriteLine("Ad SDK initialized"));
        Console.WriteLine("Ad units: rewarded " + units.RVKey + ", interstitial " + units.IVKey);
        Hot2MaxManager.Instance.InitAdEvent();
        Hot2MaxManager.Instance.ShowRV(new Hot2AdsDATA { AdsDetail = "example_rv", OnVideo_Completed = () => Console.WriteLine("Rewarded ad completed"), OnVideo_OverTime = () => Console.WriteLine("Rewarded ad not available") });
        Hot2MaxManager.Instance.ShowIV(new Hot2AdsDATA { AdsDetail = "example_iv", OnVideo_Completed = () => Console.WriteLine("Interstitial completed"), OnVideo_OverTime = () => Console.WriteLine("Interstitial not available") });
        Console.WriteLine("Signed URL: " + Hot2WebServer.Instance.GetRootUrl("Config/LaunchConfig.bytes"));

        Hot2AdjustManager.Instance.SendStageStartEvent(1);
        int lines = PlayBingoRound();
        // The stage end reports whether at least one line was completed.
        Hot2AdjustManager.Instance.SendStageEndEvent(1, lines > 0);
    }

    static int PlayBingoRound()
    {
        BingoScene scene = BingoScene.Build();
        var drawn = new List<int>();
        // Each number the manager announces for a tile is recorded in draw order.
        scene.Manager.ShowTileNumTip += drawn.Add;
        string ending = null;
        // The round also ends when the manager logs either of these two messages.
        Application.logMessageReceived += (condition, stackTrace, type) =>
        {
            if (condition == "转盘" || condition == "加球弹窗")
                ending = "manager log: " + condition;
        };
        bool speedPressed = false;
        // The loop runs at most 150 simulated seconds, which is 4500 frames, or until an ending is
        // seen.
        for (float time = 0; time < 150 && ending == null; time += FrameTime)
        {
            StandInPlayer.Frame(FrameTime);
            // Taps every hinted tile, as a player marking each drawn number would.
            foreach (BingoGameTile tile in scene.HintedTiles)
                tile.GetComponent<Button>().onClick.Invoke();
            // The speed button is pressed once, on the first frame after a ball has been drawn.
            if (!speedPressed && drawn.Count > 0)
            {
                scene.Find("Balls", "SpeedButton").GetComponent<Button>().onClick.Invoke();
                speedPressed = true;
            }
            // Find() with no names gives the panel, whose Animator carries the GameOver flag.
            if (scene.Find().GetComponent<Animator>().GetBool("GameOver"))
                ending = "GameOver tip";
        }

        Console.WriteLine();
        Console.WriteLine("    B    I    N    G    O");
        List<BingoGameTile> tiles = scene.Tiles;
        for (int row = 0; row < 5; row++)
            Console.WriteLine(string.Concat(tiles.Skip(row * 5).Take(5).Select(t => (t.CurNum + (t.IsShowBingo ? "*" : " ")).PadLeft(5))));
        Console.WriteLine("(* marked)");
        Console.WriteLine("Balls drawn: " + string.Join(" ", drawn));
        Console.WriteLine("Lines: " + scene.Manager.GameBingoCount);
        Console.WriteLine("Speed: " + scene.Find("Balls", "Speed").GetComponent<Text>().text);
        Console.WriteLine("Round ended: " + (ending ?? "not within 150 s"));
        return scene.Manager.GameBingoCount;
    }
}
