using System;
using System.Collections.Generic;
using System.Linq;
using BingoGame_A;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Does the engine's part: builds the scene, runs frames, and taps as a person would.
/// </summary>
public static class Program
{
    const float FrameTime = 1f / 30f;

    public static void Main()
    {
        PlayBingoRound();
    }

    static void PlayBingoRound()
    {
        BingoScene scene = BingoScene.Build();
        var drawn = new List<int>();
        scene.Manager.ShowTileNumTip += drawn.Add;
        string ending = null;
        Application.logMessageReceived += (condition, stackTrace, type) =>
        {
            if (condition == "转盘" || condition == "加球弹窗")
                ending = "manager log: " + condition;
        };
        bool speedPressed = false;
        for (float time = 0; time < 150 && ending == null; time += FrameTime)
        {
            StandInPlayer.Frame(FrameTime);
            foreach (BingoGameTile tile in scene.Tiles.Where(t => t.GetComponent<Animator>().GetBool("Tip")))
                tile.GetComponent<Button>().onClick.Invoke();
            if (!speedPressed && drawn.Count > 0)
            {
                scene.Find("Balls", "SpeedButton").GetComponent<Button>().onClick.Invoke();
                speedPressed = true;
            }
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
    }
}
