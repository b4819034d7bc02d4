/*
 * Builds the Bingo object tree in code: inactive templates for tile, ball and panel, three
 * ScriptableObject configs and a manager, with every serialized field filled by reflection. The
 * configs hold five ball types and twelve reward lines. The manager is activated last, so any
 * Awake or OnEnable it has runs with every field already set. Find, Tiles and HintedTiles then
 * walk the panel that the manager places under Canvas.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BingoGame_A;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds what the Bingo scene and its prefabs hold, with the [SerializeField] fields set as the
/// engine would set them. The templates sit under an inactive holder, as prefabs are not awake.
/// </summary>
public class BingoScene
{
    public BingoGameManager Manager;
    public Transform Canvas;

    public static BingoScene Build(int gameBingoMaxCount = 2)
    {
        // Canvas is a bare Transform; nothing here adds a Canvas component to it.
        var scene = new BingoScene { Canvas = new GameObject("Canvas").transform };
        Transform prefabs = Make("Prefabs", null).transform;
        prefabs.gameObject.SetActive(false);

        GameObject tile = Make("Tile", prefabs);
        Set(tile.AddComponent<BingoGameTile>(), ("SelfButton", tile.AddComponent<Button>()), ("NumTxt", Make("Num", tile.transform).AddComponent<Text>()),
            ("BingoObj", Make("Bingo", tile.transform)), ("LockObj", Make("Lock", tile.transform)), ("mAnimator", tile.AddComponent<Animator>()));

        GameObject ball = Make("Ball", prefabs);
        Set(ball.AddComponent<BingoGameBall>(), ("ProgressFill", Make("Progress", ball.transform).AddComponent<Image>()),
            ("BallIcon", Make("Icon", ball.transform).AddComponent<Image>()), ("BallNumTxt", Make("Num", ball.transform).AddComponent<Text>()));

        GameObject panel = Make("Panel", prefabs);
        Set(panel.AddComponent<BingoGamePanel>(), ("GameTipAnimator", panel.AddComponent<Animator>()));
        GameObject board = Make("Board", panel.transform);
        GameObject bingo = Make("Bingo", board.transform);
        GameObject finish = Make("Finish", board.transform);
        // The board's Bingo and Finish objects start hidden.
        bingo.SetActive(false);
        finish.SetActive(false);
        // TilePrefab points at the inactive tile template built above.
        Set(board.AddComponent<BingoGameBoard>(), ("TilesRoot", Make("Tiles", board.transform).transform), ("BingoObj", bingo), ("FinishObj", finish), ("TilePrefab", tile));
        GameObject balls = Make("Balls", panel.transform);
        Set(balls.AddComponent<BingoGameBallCol>(), ("CurBallCountTxt", Make("Count", balls.transform).AddComponent<Text>()),
            ("CurSpeedTxt", Make("Speed", balls.transform).AddComponent<Text>()), ("ChangeSpeedButton", Make("SpeedButton", balls.transform).AddComponent<Button>()),
            ("BallRoot", Make("BallRoot", balls.transform).transform), ("BingoBall", ball), ("AllBingoBallCount", 30), ("BallShowTime", 3f), ("BallShowCount", 5));

        var numTypes = ScriptableObject.CreateInstance<BingoGameNumTypeConfig>();
        var sprites = ScriptableObject.CreateInstance<BingoBallTypeSpriteConfig>();
        var rewards = ScriptableObject.CreateInstance<BingoGameRewardListConfig>();
        var numTypeDatas = new List<NumTypeData>();
        var spriteDatas = new List<BallTypeSpriteData>();
        // Column c gets ball type (BingoBallType)c and the numbers c*15+1 to c*15+15; for column 2
        // that is 31 to 45. Together the five columns span 1 to 75, which matches allBallNumRange.
        for (int column = 0; column < 5; column++)
        {
            var type = (BingoBallType)column;
            numTypeDatas.Add(new NumTypeData { Name = type.ToString(), BallType = type, Number = new Vector2Int(column * 15 + 1, column * 15 + 15) });
            spriteDatas.Add(new BallTypeSpriteData { Name = type.ToString(), BallType = type, Sprite = new Sprite() });
            // Reward cells are 1-based in row-major order. Row r+1 holds r*5+1 to r*5+5, and
            // column c+1 holds c+1, c+6, c+11, c+16 and c+21.
            rewards.AddRewardList(new BingoRewardListData { Name = "Row " + (column + 1), RewardIndexList = Enumerable.Range(0, 5).Select(i => column * 5 + i + 1).ToList() });
            rewards.AddRewardList(new BingoRewardListData { Name = "Column " + (column + 1), RewardIndexList = Enumerable.Range(0, 5).Select(i => i * 5 + column + 1).ToList() });
        }
        // The first diagonal is 1, 7, 13, 19, 25 and the second is 5, 9, 13, 17, 21, which makes
        // twelve reward lists in all.
        rewards.AddRewardList(new BingoRewardListData { Name = "Diagonal 1", RewardIndexList = Enumerable.Range(0, 5).Select(i => i * 6 + 1).ToList() });
        rewards.AddRewardList(new BingoRewardListData { Name = "Diagonal 2", RewardIndexList = Enumerable.Range(0, 5).Select(i => i * 4 + 5).ToList() });
        Set(numTypes, ("allBallNumRange", new Vector2Int(1, 75)), ("datas", numTypeDatas));
        Set(sprites, ("datas", spriteDatas));

        GameObject manager = Make("BingoGameManager", null);
        // The manager stays inactive until Set below has filled its fields.
        manager.SetActive(false);
        scene.Manager = manager.AddComponent<BingoGameManager>();
        // GameBingoMaxCount comes from the Build argument, which defaults to 2.
        Set(scene.Manager, ("mCanvas", scene.Canvas), ("mBingoGamePanel", panel), ("BingoMinCount", 1), ("GameBingoMaxCount", gameBingoMaxCount),
            ("bingoGameNumTypeConfig", numTypes), ("bingoBallTypeSpriteConfig", sprites), ("bingoGameRewardListConfig", rewards), ("IsDebugLog", true));
        manager.SetActive(true);
        return scene;
    }

    /// <summary>
    /// The object at a path of names under the panel that the manager placed on the canvas, or null
    /// before it is there.
    /// </summary>
    public Transform Find(params string[] path)
    {
        // The search starts at Canvas's first child, so Find() with no names returns that child
        // itself.
        Transform found = Canvas.childCount > 0 ? Canvas.GetChild(0) : null;
        foreach (string name in path)
        {
            Transform parent = found;
            // Each step takes the first child whose name matches exactly. After a miss the parent
            // is null, its child count reads as 0 and the result stays null, so no exception is
            // thrown.
            found = Enumerable.Range(0, parent?.childCount ?? 0).Select(i => parent.GetChild(i)).FirstOrDefault(c => c.gameObject.name == name);
        }
        return found;
    }

    public List<BingoGameTile> Tiles
    {
        get
        {
            Transform root = Find("Board", "Tiles");
            // Tiles come in child order, and the list is empty while the board is absent. A child
            // without a BingoGameTile adds a null entry.
            return Enumerable.Range(0, root?.childCount ?? 0).Select(i => root.GetChild(i).GetComponent<BingoGameTile>()).ToList();
        }
    }

    /// <summary>
    /// The tiles whose "Tip" hint is on: a drawn number that is not marked yet.
    /// </summary>
    public List<BingoGameTile> HintedTiles
    {
        // The hint is the "Tip" bool on each tile's Animator.
        get { return Tiles.Where(t => t.GetComponent<Animator>().GetBool("Tip")).ToList(); }
    }

    private static GameObject Make(string name, Transform parent)
    {
        var gameObject = new GameObject(name);
        // A null parent leaves the object at the scene root.
        gameObject.transform.parent = parent;
        return gameObject;
    }

    private static void Set(object target, params (string field, object value)[] fields)
    {
        foreach (var (field, value) in fields)
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
    }
}
