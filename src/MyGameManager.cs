/*
 * Runs one tile-matching level at a time. OnInit caches the camera, the "pool" spawn pool and the
 * Level parent, and must run before LoadLevel, which clears the old level, instantiates the prefab
 * for the level number and takes its LevelControll. Tile clicks go through ClickTile, which pairs
 * two tiles of the same type and passes them to CheckRemove for a DOTween animation, removal and a
 * delayed win check. OnWining and OnFailing share the isLevelOver flag, so each level reports only
 * its first result, and both raise events for other code to react to. SetCameraData and MoveView
 * fit the orthographic camera to the tile area.
 */
using DG.Tweening;
using EasyExcelGenerated;
using FUIFramework;
using PathologicalGames;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Util;

public class MyGameManager : Singleton<MyGameManager>
{
    /// <summary>
    /// Star count stored for the current level by OnWining through SetLevelStar.
    /// </summary>
    public int currStars;

    Transform currLevelObj;

    Transform levelParent;

    public SpawnPool pool;

    /// <summary>
    /// Sideways distance each matched tile swings out before the pair meets in CheckRemove.
    /// </summary>
    float offset = 2f;
    /// <summary>
    /// Length in seconds of the matched tiles' path tween, and the time at which the clear effect
    /// spawns.
    /// </summary>
    float timePZ = 0.5f;

    public byte[] bytes;

    public LevelsConfig levelsConfig;

    public LevelControll levelControll;

    List<TileButton> tiles;

    List<Vector3> tilePoints;

    public TileButton clickTile;

    public TileButton withdrawTile;

    Transform startPoint;

    public List<TileButton> destoryTiles;

    int listTileIndex;

    bool isWithdrawing = false;
    bool isLevelOver = false;
    Transform loadBG;
    /// <summary>
    /// Value of ReckonTime.GetRunTime when the level loaded; win and fail subtract it to report how
    /// long the level took.
    /// </summary>
    int levelTimes = 0;
    Camera camera;
    Vector2 tileMidPos;
    float tileAreaLong;
    public float viewSize = 1.5f;
    public bool canUpdateView;
    bool isStart;
    public Vector3 openPos;

    public void OnInit()
    {
        camera = Camera.main;
        pool = PoolManager.Pools["pool"];
        levelParent = GameObject.Find("Level").transform;
        tiles = new List<TileButton>();
        destoryTiles = new List<TileButton>();

    }
    /// <summary>
    /// Needs levelParent, so OnInit must have run first.
    /// </summary>
    public void EditorM()
    {
        levelControll = levelParent.GetComponentInChildren<LevelControll>();
    }

    public event Wining OnWin;
    public event Wining OnFail;
    public event Wining OnClickTile;
    public event Wining OnWithdrawTile;
    public event Wining ClickStart;
    public event Wining ClickStart2;
    public event Wining DoHint;
    /// <summary>
    /// 提示按钮
    /// </summary>
    public event Wining ClickHint;
    /// <summary>
    /// 打开红包按钮
    /// </summary>
    public event Wining OnOpen;
    /// <summary>
    /// 过关后打开面板
    /// </summary>
    public event Wining OnWinMsg;
    /// <summary>
    /// 返回按钮
    /// </summary>
    public event Wining OnAwaken;
    public void OnClickHint()
    {
        this.ClickHint?.Invoke();
    }
    public void OnBack()
    {
        this.OnAwaken?.Invoke();
    }
    public void OnOpenHongbao()
    {
        this.OnOpen?.Invoke();
    }
    /// <summary>
    /// Returns at once if a win or fail was already reported for this level; otherwise it blocks
    /// touches, raises OnFail and sends the fail events, with "level_fail" sent only once through
    /// the isOnce flag.
    /// </summary>
    public void OnFailing()
    {
        if (isLevelOver)
        {
            return;
        }
        isLevelOver = true;
        TileButton.CanTouch = false;

        Debug.Log("Failing");

        this.OnFail?.Invoke();
        UMManager.SendEvent("level_failp", MyGameInfo.Instance.currLevel.ToString());
        UMManager.SendEvent("level_fail", MyGameInfo.Instance.currLevel.ToString(), true);

        AdControl.Instance.MySendEvent(MyGameInfo.Instance.currLevel.ToString(), 3, ReckonTime.GetRunTime - levelTimes);
    }
    /// <summary>
    /// Same isLevelOver guard as OnFailing, so a win after a fail, or a second win, is ignored
    /// until ResetLevelData or Resurrection clears the flag.
    /// </summary>
    public void OnWining()
    {
        if (isLevelOver)
        {
            return;
        }
        isLevelOver = true;

        MyGameInfo.Instance.SetLevelStar(MyGameInfo.Instance.currLevel, currStars);
        MyGameInfo.Instance.keys++;

        this.OnWin?.Invoke();
        UmengDisMgr.Instance.CountOnPeoples("level_win", MyGameInfo.Instance.currLevel.ToString());
        AdControl.Instance.MySendEvent(MyGameInfo.Instance.currLevel.ToString(), 2, ReckonTime.GetRunTime - levelTimes);

    }

    public void DestoryLevel()
    {
        if (currLevelObj != null)
            Destroy(currLevelObj.gameObject);
    }

    public void LoadLevel(int level)
    {
        if (currLevelObj != null)
            Destroy(currLevelObj.gameObject);

        // System.Random.Next excludes its upper bound, so past the last level a replay is picked
        // from startRandomLevel up to maxLevel - 1; with 5 and 20 the range is 5 to 19.
        if (level > MyGameInfo.Instance.maxLevel)
        {
            level = new System.Random().Next(MyGameInfo.Instance.startRandomLevel, MyGameInfo.Instance.maxLevel);
            MyGameInfo.Instance.currLevel = level;
        }

        levelsConfig = MyGameInfo.Instance.GetLevelConfig(level);

        // Must run before Instantiate: ResetLevelData destroys every child of levelParent after
        // 0.1 seconds, and the new level is created under that parent, so the opposite order would
        // remove it too.
        ResetLevelData();
        MyGameInfo.Instance.currLevel = level;
        currLevelObj = Instantiate(Resources.Load<GameObject>("Prefabs/Levels/level" + level), levelParent).transform;


        levelControll = currLevelObj.GetComponent<LevelControll>();

        UmengDisMgr.Instance.CountOnPeoples("level_startp", MyGameInfo.Instance.currLevel.ToString());
        UmengDisMgr.Instance.CountOnNumber("level_startu", MyGameInfo.Instance.currLevel.ToString());
        levelTimes = ReckonTime.GetRunTime;

        // The event code is 1 here, 2 in OnWining and 3 in OnFailing.
        AdControl.Instance.MySendEvent(MyGameInfo.Instance.currLevel.ToString(), 1, 0);

        SDKManager.Instance.ShowBanner();
    }
    void ResetLevelData()
    {
        tiles = new List<TileButton>();
        isWithdrawing = false;
        isLevelOver = false;
        isStart = true;
        TileButton.CanTouch = true;
        for (int i = 0; i < levelParent.childCount; i++)
        {
            Destroy(levelParent.GetChild(i).gameObject, 0.1f);
        }
    }

    public void GoToLevel(int level)
    {
        LoadLevel(level);
        if (!UiManager.Instance.IsOpenWindow("GameView"))
            UiManager.Instance.ShowWind("GameView");
    }

    public void ReStart()
    {
        LoadLevel(MyGameInfo.Instance.currLevel);
        if (!UiManager.Instance.IsOpenWindow("GameView"))
            UiManager.Instance.ShowWind("GameView");
    }

    /// <summary>
    /// Does not reload the level. It only clears isLevelOver so a later win or fail can be reported
    /// again.
    /// </summary>
    public void Resurrection()
    {
        if (!UiManager.Instance.IsOpenWindow("GameView"))
            UiManager.Instance.ShowWind("GameView");

        TileButton.CanTouch = true;
        isLevelOver = false;
    }

    public void NextLevel()
    {
        LoadLevel(MyGameInfo.Instance.currLevel + 1);
        if (!UiManager.Instance.IsOpenWindow("GameView"))
            UiManager.Instance.ShowWind("GameView");
    }

    public void StartGame()
    {
        LoadLevel(MyGameInfo.Instance.playerLevel + 1);
        UiManager.Instance.ShowWind("GameView");
    }


    /// <summary>
    /// Clicking the held tile again does nothing. The first click only stores the tile. A second
    /// tile of the same type sends the pair to CheckRemove and clears the selection. A tile of
    /// another type deselects the held one through SetPitch(false) and becomes the new selection.
    /// </summary>
    public void ClickTile(TileButton tile)
    {
        if (clickTile == tile) return;
        if (clickTile == null)
        {
            clickTile = tile;

            return;
        }

        if (clickTile.type == tile.type)
        {
            // A new two-item list each time, since CheckRemove reads indexes 0 and 1.
            destoryTiles = new List<TileButton>();
            destoryTiles.Add(tile);
            destoryTiles.Add(clickTile);
            CheckRemove();
            clickTile = null;
        }
        else
        {
            clickTile.SetPitch(false);
            clickTile = tile;
        }
    }


    /// <summary>
    /// Builds one DOTween sequence for the matched pair. Paths run from 0 to timePZ, the effect and
    /// sound play at timePZ, both sprites fade from timePZ + 0.2 for 0.4 seconds, and the win or
    /// ShowRed callback fires at 1 second. Remove and DestroyTile run at once, before any of this
    /// is animated.
    /// </summary>
    void CheckRemove()
    {

        if (destoryTiles.Count < 1)
        {
            return;
        }
        OnClickTile?.Invoke();
        Sequence sq = DOTween.Sequence();
        // Sorting by x makes index 0 the left tile. Each tile swings outward by offset, then meets
        // at the midpoint, stopping 0.48 either side of it. For tiles at x 0 and 4, endP.x is 2,
        // so the left path runs through -2, -1 and 1.52, and the right through 6, 5 and 2.48.
        destoryTiles.Sort((x, y) => x.transform.position.x.CompareTo(y.transform.position.x));
        TileButton tileLeft = destoryTiles[0];
        TileButton tileRight = destoryTiles[1];
        // Separate order values for the two tiles while they move.
        tileLeft.SetMove(200);
        tileRight.SetMove(201);

        Vector3 endP = (tileLeft.transform.position + tileRight.transform.position) / 2;
        Vector3[] leftP = {
            new Vector3(tileLeft.transform.position.x-offset,(tileLeft.transform.position.y+endP.y)/2),
            new Vector3(tileLeft.transform.position.x-offset/2,endP.y),
            endP+new Vector3(-0.48f,0)};

        Vector3[] rightP = {
            new Vector3(tileRight.transform.position.x+offset,(tileRight.transform.position.y+endP.y)/2),
            new Vector3(tileRight.transform.position.x+offset/2,endP.y),
            endP+new Vector3(0.48f,0)};

        sq.Insert(0, tileLeft.transform.parent.DOPath(leftP, timePZ, PathType.CatmullRom, PathMode.Sidescroller2D, 10).SetEase(Ease.OutQuad).OnComplete(() =>
        {
        }));
        sq.Insert(0, tileRight.transform.parent.DOPath(rightP, timePZ, PathType.CatmullRom, PathMode.Sidescroller2D, 10).SetEase(Ease.OutQuad).OnComplete(() =>
        {

        }));
        sq.Insert(timePZ + 0.2f, tileLeft.sprenderer.DOFade(0, 0.4f));
        sq.Insert(timePZ + 0.2f, tileRight.sprenderer.DOFade(0, 0.4f));

        // The tiles leave the game logic right away, so the area update and win test below already
        // see them gone.
        tileLeft.Remove();
        tileRight.Remove();
        levelControll.DestroyTile(tileLeft);
        levelControll.DestroyTile(tileRight);

        sq.InsertCallback(timePZ, () =>
        {
            var fv = pool.Spawn("effect_hechengz1", endP, Quaternion.identity);
            AudioController.Play("clear");
            pool.Despawn(fv, 1.5f);

            // Remembers where the last pair met; openPos is public for other code.
            openPos = endP;
            levelControll.UpdateArea();
            ClickStart?.Invoke();
        });

        // Evaluated when the sequence is built, after both DestroyTile calls, not when the
        // callback runs a second later.
        if (tiles.Count == 0 && levelControll.isAllRemove)
        {
            sq.InsertCallback(1f, () =>
            {
                OnWining();
            });
        }
        else
        {
            sq.InsertCallback(1f, () =>
            {
                // Only a cleared pair of type 0 can open OpenHongbaoView.
                if (tileLeft.type == 0)
                {
                    ShowRed();
                }
            });
        }

        sq.OnComplete(() => { });

    }

    /// <summary>
    /// Inserts a tile after the last tile of the same type, or at the end if none matches. Example:
    /// types A, B, A plus a new A gives index 3 and A, B, A, A; lt then holds three A tiles, which
    /// become destoryTiles and leave the list, leaving B. MoveList runs before that removal.
    /// </summary>
    void AddList(TileButton tile)
    {
        if (tiles.Count > 0)
        {
            int index = tiles.Count;
            List<TileButton> lt = new List<TileButton>();

            for (int i = 0; i < tiles.Count; i++)
            {
                if (tiles[i].type == tile.type)
                {
                    index = i + 1;
                    lt.Add(tiles[i]);
                }
            }
            lt.Add(tile);
            tiles.Insert(index, tile);
            MoveList(0);
            if (lt.Count == 3)
            {
                destoryTiles = lt;
                for (int i = 0; i < destoryTiles.Count; i++)
                {
                    tiles.Remove(destoryTiles[i]);
                }
            }
        }
        else
        {
            tiles.Add(tile);
            MoveList(tiles.Count - 1);
        }
    }

    /// <summary>
    /// 将从starIndex开始的tile排列
    /// </summary>
    /// <param name="starIndex"></param>
    void MoveList(int starIndex)
    {
        // Only tiles not already at their slot are tweened and reordered; tilePoints needs at
        // least as many entries as tiles.
        for (int i = starIndex; i < tiles.Count; i++)
        {
            if (tiles[i].transform.parent.position != tilePoints[i])
            {
                tiles[i].transform.parent.DOMove(tilePoints[i], 0.5f);
                tiles[i].SetOrder(i);

            }
        }
    }

    /// <summary>
    /// Each guard stops the popup: one already open, haveNewHongbao equal to 0, or isWining set.
    /// When it does open, touches are blocked.
    /// </summary>
    void ShowRed()
    {
        if (UiManager.Instance.IsOpenWindow("OpenHongbaoView"))
        {
            return;
        }

        if (MyGameInfo.Instance.haveNewHongbao == 0)
        {
            return;
        }
        if (MyGameInfo.Instance.isWining)
        {
            return;
        }
        MyGameInfo.Instance.currHongbaoType = 5;
        UiManager.Instance.ShowWind("OpenHongbaoView");
        TileButton.CanTouch = false;
        UmengDisMgr.Instance.CountOnNumber("fk_hb_show", MyGameInfo.Instance.currLevel.ToString());
    }

    /// <summary>
    /// Refused when the list is empty, holds 7 or more tiles, or a withdraw is already running.
    /// Otherwise it takes the last tile and blocks touches. WithdrawUpdate has to follow to put the
    /// tile back in its layer and clear isWithdrawing; until then further withdraws are refused.
    /// </summary>
    public bool WithdrawTile()
    {
        if (tiles.Count >= 7 || tiles.Count < 1 || isWithdrawing)
        {
            return false;
        }
        isWithdrawing = true;
        TileButton.CanTouch = false;

        tiles[tiles.Count - 1].OnBackTo();
        withdrawTile = tiles[tiles.Count - 1];
        tiles.RemoveAt(tiles.Count - 1);
        return true;
    }

    public void WithdrawUpdate()
    {
        OnWithdrawTile?.Invoke();
        levelControll.AddTileToLayer(withdrawTile);
        isWithdrawing = false;
    }

    public void UpdateTiles()
    {
        levelControll.UpdateGame();
    }

    public bool Hint()
    {
        return levelControll.HintTile();
    }


    public List<TileButton> GetGuideTiles()
    {
        return levelControll.GetGuideTiles();
    }

    public void OnWinMSG()
    {
        OnWinMsg?.Invoke();
    }

    /// <summary>
    /// Moves the camera only when the midpoint or the area length changes, so repeated calls with
    /// the same data do nothing.
    /// </summary>
    public void SetCameraData(Vector2 mid, float l)
    {
        if (tileMidPos != mid || tileAreaLong != l)
        {
            tileMidPos = mid;
            tileAreaLong = l;
            canUpdateView = true;
            UpdateView();
        }
    }

    public void UpdateView()
    {
        if (canUpdateView)
        {
            MoveView();
            canUpdateView = false;
        }
    }

    void MoveView()
    {
        if (camera == null)
        {
            camera = Camera.main;
        }
        // Example: a length of 4 with viewSize 1.5 gives 6, which is raised to the minimum of 8; a
        // length of 10 gives 15.
        float s = tileAreaLong * viewSize;
        if (s < 8)
        {
            s = 8;
        }

        // isStart is set by ResetLevelData, so on the first fit after a load the camera jumps to
        // the position and only the size is tweened; later fits tween both over 0.5 seconds.
        if (isStart)
        {
            camera.DOOrthoSize(s, 0.5f);
            camera.transform.position = new Vector3(tileMidPos.x, tileMidPos.y, -10);
            isStart = false;
            return;
        }

        camera.DOOrthoSize(s, 0.5f);
        camera.transform.DOMove(new Vector3(tileMidPos.x, tileMidPos.y, -10), 0.5f);
    }

}
