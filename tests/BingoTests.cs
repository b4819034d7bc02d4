using System;
using System.Collections.Generic;
using System.Linq;
using BingoGame_A;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BingoTests : IDisposable
{
    readonly List<(string text, LogType type)> logs = new List<(string, LogType)>();
    readonly List<int> drawn = new List<int>();
    BingoScene scene;

    public BingoTests()
    {
        Application.logMessageReceived += OnLog;
    }

    public void Dispose()
    {
        Application.logMessageReceived -= OnLog;
    }

    void OnLog(string condition, string stackTrace, LogType type)
    {
        lock (logs)
            logs.Add((condition, type));
    }

    BingoGameManager StartRound(int gameBingoMaxCount = 2)
    {
        // Scene objects, coroutines and the Instance singleton are static, so each of them is
        // reset before the next scene is built.
        StandInPlayer.ClearScene();
        BingoGameManager.Instance = null;
        drawn.Clear();
        scene = BingoScene.Build(gameBingoMaxCount);
        scene.Manager.ShowTileNumTip += drawn.Add;
        return scene.Manager;
    }

    void RunUntil(Func<bool> done, bool tapHints = false)
    {
        for (float time = 0; time < 200 && !done(); time += 0.1f)
        {
            StandInPlayer.Frame(0.1f);
            if (tapHints)
                scene.HintedTiles.ForEach(Tap);
        }
        Assert.True(done());
        Assert.DoesNotContain(logs, l => l.type == LogType.Exception);
    }

    static void Tap(Component target) => target.GetComponent<Button>().onClick.Invoke();

    bool Logged(string text) { lock (logs) return logs.Any(l => l.text.Contains(text)); }

    /// <summary>
    /// This lists the lines through each of the 25 tile indices as 1-based index lists. For
    /// example, tile 2 gives the top row {1..5} and the second column {2,7,12,17,22}.
    /// </summary>
    static List<List<int>> AllLines => Enumerable.Range(1, 25).SelectMany(BingoGameManager.BingoGameRewardListConfig.GetRewardIndexList).Distinct().ToList();

    /// <summary>
    /// Tile index i is 1-based, so it reads scene.Tiles[i - 1].
    /// </summary>
    List<int> LineNumbers(List<int> line) => line.Select(i => scene.Tiles[i - 1].CurNum).ToList();

    [Fact]
    public void BallsRunningOutWithoutLinesOfferMoreBalls()
    {
        BingoGameManager manager = StartRound();
        RunUntil(() => Logged("加球弹窗"));

        List<BingoGameTile> tiles = scene.Tiles;
        Assert.Equal(25, tiles.Count);
        Assert.Equal(25, tiles.Select(t => t.CurNum).Distinct().Count());
        // A tile's column fixes its range. For example, list position 7 gives 7 % 5 = 2, so that
        // tile must hold 31 to 45.
        Assert.All(tiles, t => Assert.InRange(t.CurNum, tiles.IndexOf(t) % 5 * 15 + 1, tiles.IndexOf(t) % 5 * 15 + 15));
        Assert.True(tiles[12].IsShowBingo);
        // Thirty distinct numbers were drawn and they cover a whole line. Still, GameBingoCount
        // stays 0, because marking needs a tap and nothing was tapped.
        Assert.Equal(30, drawn.Distinct().Count());
        Assert.Contains(AllLines, line => LineNumbers(line).All(drawn.Contains));
        Assert.Equal(0, manager.GameBingoCount);
        Assert.True(manager.IsGamePause);
    }

    [Fact]
    public void TappingHintedTilesCompletesALineAndEndsTheGame()
    {
        // Here one completed line is enough to end the round.
        BingoGameManager manager = StartRound(gameBingoMaxCount: 1);
        RunUntil(() => Logged("转盘"), tapHints: true);

        Assert.True(manager.GameBingoCount >= 1);
        Assert.True(manager.IsGamePause);
        Assert.Contains(AllLines, line => line.All(i => scene.Tiles[i - 1].IsShowLock));
        Assert.False(Logged("加球弹窗"));
    }

    [Fact]
    public void TapsMarkOnlyDrawnNumbersWhileThePlayRuns()
    {
        BingoGameManager manager = StartRound();
        RunUntil(() => scene.Tiles.Count == 25);
        // Tile 0 is tapped before any number is drawn, so it must stay unmarked.
        Tap(scene.Tiles[0]);
        Assert.False(scene.Tiles[0].IsShowBingo);

        RunUntil(() => scene.HintedTiles.Count > 0);
        BingoGameTile hinted = scene.HintedTiles[0];
        manager.IsGamePause = true;
        Tap(hinted);
        Assert.False(hinted.IsShowBingo);
        manager.IsGamePause = false;
        Tap(hinted);
        Assert.True(hinted.IsShowBingo);

        RunUntil(() => scene.HintedTiles.Count > 0);
        BingoGameTile next = scene.HintedTiles[0];
        // ResetData must take the tile out of the hinted set.
        next.ResetData();
        Assert.DoesNotContain(next, scene.HintedTiles);
    }

    [Fact]
    public void SpeedButtonCyclesThroughThreeSpeeds()
    {
        StartRound();
        RunUntil(() => drawn.Count > 0);
        Text speed = scene.Find("Balls", "Speed").GetComponent<Text>();
        var shown = new List<string> { speed.text };
        for (int i = 0; i < 3; i++)
        {
            Tap(scene.Find("Balls", "SpeedButton"));
            shown.Add(speed.text);
        }
        Assert.Equal(new[] { "x1", "x2", "x3", "x1" }, shown);
    }

    [Fact]
    public void BallListKeepsTheGuaranteedLine()
    {
        BingoGameManager manager = StartRound();
        RunUntil(() => scene.Tiles.Count == 25);
        // The first five balls must be the numbers of one line in line order; the other 25 must
        // all differ from them and from each other.
        List<int> balls = manager.SetCurBallNumList(30);
        Assert.Equal(30, balls.Distinct().Count());
        Assert.Contains(AllLines, line => LineNumbers(line).SequenceEqual(balls.Take(5)));

        manager = StartRound();
        RunUntil(() => scene.Tiles.Count == 25);
        // With 3 balls, no 5-tile line can be completed, so the list keeps its 3 balls and a
        // warning is logged.
        Assert.Equal(3, manager.SetCurBallNumList(3).Count);
        Assert.Contains(logs, l => l.type == LogType.Warning && l.text == "本次出球数量过少，无法达到指定最小的bingo次数");
    }

    [Fact]
    public void ConfigLookups()
    {
        StartRound();
        BingoGameRewardListConfig rewards = BingoGameManager.BingoGameRewardListConfig;
        // Tile 13 is the centre of the 5 by 5 grid, so it lies on four lines: its row, its column
        // and both diagonals.
        Assert.Equal(4, rewards.GetRewardIndexList(13).Count);
        Assert.Equal(new[] { 1, 2, 3, 4, 5 }, rewards.GetRewardIndexList(2)[0]);
        Assert.Equal(new[] { 2, 7, 12, 17, 22 }, rewards.GetRewardIndexList(2)[1]);
        Assert.Equal(12, rewards.GetRandomRewardList(12).Distinct().Count());

        BingoGameNumTypeConfig numTypes = BingoGameManager.BingoGameNumTypeConfig;
        Assert.Equal(BingoBallType.I, numTypes.GetBallType(16));
        Assert.Equal(BingoBallType.O, numTypes.GetBallType(75));
        Assert.Equal(new Vector2Int(46, 60), numTypes.GetBallNumRange(BingoBallType.G));
        Assert.Equal(75, numTypes.AllBallNumList.Count);

        numTypes.GetBallType(0);
        Assert.True(Logged("没有数字0在范围内的配置"));
        var sprites = ScriptableObject.CreateInstance<BingoBallTypeSpriteConfig>();
        // The private datas field is set to an empty list, so the lookup finds no entry, returns
        // null and logs its message.
        typeof(BingoBallTypeSpriteConfig).GetField("datas", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(sprites, new List<BallTypeSpriteData>());
        Assert.Null(sprites.GetBallTypeSprite(BingoBallType.N));
        Assert.True(Logged("没有类型为N在的配置"));
    }
}
