/*
 * Builds a stacked tile-matching board from the children of "Grid". Each child with children
 * becomes a layer, its tiles get sorting layers and a depth, and a pair-based type list is
 * generated and shuffled. Start sizes the camera, builds the types, then Init slides every layer
 * in from startPoints. When the last slide finishes, UpdateCollider works out which tiles are
 * covered and gathers the uncovered ones into allBrightTiles. CheckCanClick reshuffles through
 * UpdateGame whenever no two uncovered tiles share a type; the remaining public methods are hooks
 * for hint, undo, restart and removal.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Util;
using DG.Tweening;
using EasyExcelGenerated;
using UnityEngine.SceneManagement;

public class LevelControll : MonoBehaviour {
    [Header("瓦片层级")]
    public List<Transform> layers;// 瓦片层级
    /// <summary>
    /// Indexed by layer in Init, so it needs at least as many entries as layers.
    /// </summary>
    public List<Vector2> startPoints;
    [Header("瓦片类型列表")]
    public List<int> tyepList;//瓦片类型列表
    /// <summary>
    /// Child count of each kept layer, used by SetTierType to split a list into per-layer blocks.
    /// </summary>
    private List<int> layerCounts;
    /// <summary>
    /// Counts finished intro tweens; Init resets it to 0 and each completion passes the current
    /// count to UpdateGrey before incrementing.
    /// </summary>
    private int curr;

    private List<TileButton> allTiles;//存储瓦片
    public List<TileButton> allBrightTiles;//存储亮色瓦片
    private List<int> allTypes;//存储瓦片类型清单

    private List<Vector3> endPos;
    private LevelsConfig config;

    [HideInInspector]
    public bool isAllRemove;//是否消除完毕
    /// <summary>
    /// Number of type-0 pairs placed ahead of the regular types in GetAllTilesType.
    /// </summary>
    int hongbaoNum;
    private System.Random random = new System.Random();
    /// <summary>
    /// Grid children without children are skipped, so layer indices count only non-empty children.
    /// A config tile list with entries replaces the inspector tyepList.
    /// </summary>
    private void Awake() {
        layers = new List<Transform>();
        layerCounts = new List<int>();
        config = MyGameManager.Instance.levelsConfig;
        Transform grid = transform.Find("Grid");
        for (int i = 0; i < grid.childCount; i++) {
            if (grid.GetChild(i).childCount > 0) {
                layers.Add(grid.GetChild(i));
                layerCounts.Add(grid.GetChild(i).childCount);
            }
        }
        if (config !=null && config.tileList.Length>0) {
            tyepList = new List<int>();
            for (int i = 0; i < config.tileList.Length; i++) {
                tyepList.Add(config.tileList[i]);
            }
            hongbaoNum = config.hongbaoNum;
        }

        allTiles = new List<TileButton>();
        allTypes = new List<int>();
        allBrightTiles = new List<TileButton>();
        endPos = new List<Vector3>();
        isAllRemove = false;
        if (layers == null) {
            return;
        }
        // Layer 0 gets sorting layer "Layer" + layers.Count and z 0, so it draws above and sits
        // nearer than later layers; with 3 layers the names are Layer3, Layer2, Layer1. The type
        // is set to the layer index only until Init assigns real types.
        for (int i = 0; i < layers.Count; i++) {
            endPos.Add(layers[i].position);
            for (int j = 0; j < layers[i].childCount; j++) {
                Transform tf = layers[i].GetChild(j);
                TileButton tile = tf.GetComponentInChildren<TileButton>();
                tile.InitOrder(j);
                tile.SetOrderLayer(layers.Count - i);
                tile.type = i;
                allTiles.Add(tile);
                tf.position = new Vector3(tf.position.x, tf.position.y, i);
            }
        }        
    }

    /// <summary>
    /// The order matters: UpdateArea fills allBrightTiles, which RandomSortList reads inside
    /// GetAllTilesType, and Init needs allTypes to be filled.
    /// </summary>
    private void Start() {
        UpdateArea();
        GetAllTilesType();
        Init();

    }

    /// <summary>
    /// Types are applied at once, not after the tweens, and allTiles[i] takes allTypes[i]. This
    /// needs allTypes to hold at least as many entries as allTiles.
    /// </summary>
    public void Init() {//开局初始化
        curr = 0;
        for (int i = 0; i < layers.Count; i++) {
            layers[i].position = startPoints[i];
            // All tweens last 0.5s and only the delays differ (0, 0.2, 0.4…), so they finish in
            // layer order and curr reaches layers.Count - 1 on the last one.
            layers[i].DOMove(endPos[i], 0.5f).
                SetEase(Ease.OutBack).
                SetDelay(i * 0.2f).
                OnComplete(() => { UpdateGrey(curr); curr++; });
        }

        if (tyepList.Count > 0 && allTiles.Count > 2) {//设置显示的卡
            for (int i = 0; i < allTiles.Count; i++) {
                allTiles[i].SetType(allTypes[i]);
            }
        } else {
            Debug.Log("未设置瓦片类型列表");
            return;
        }        


    }

    #region 洗牌算法

    void GetAllTilesType() {//获取当前卡牌的类型
         
               
        if (hongbaoNum > 0) {
            for (int i = 0; i < hongbaoNum; i++) {
                allTypes.Add(0);
                allTypes.Add(0);
            }
        }
        int typeIndex = 0;
        int countInPair = 0;
        // Fills two entries per type, cycling through tyepList; an empty tyepList throws here when
        // tiles remain. Example: one reward pair, tyepList [3,5] and 7 tiles give [0,0,3,3,5,5,3]
        // with countInPair left at 1.
        while (allTypes.Count < allTiles.Count) {
            allTypes.Add(tyepList[typeIndex]);
            countInPair++;
            if (countInPair == 2) {
                countInPair = 0;
                typeIndex++;
                if (typeIndex == tyepList.Count) {
                    typeIndex = 0;
                }
            }
        }
        allTypes = RandomSortList(allTypes);
        if (countInPair != 0) {
            Debug.LogError("当前瓦片并非2的整数倍，多余" + countInPair + "个！");
        }        
    }

    /// <summary>
    /// Each value is inserted at a random spot between blockStart and the current end. Once a block
    /// reaches its layer's size, the next block starts, so values stay in per-layer groups and are
    /// shuffled only within them. Example: layerCounts [2,3] with five values keeps the first two
    /// in slots 0–1 and the rest in slots 2–4.
    /// </summary>
    public List<int> SetTierType(List<int> ListT) {//拷贝正对类型的列表
        System.Random rd = new System.Random();
        List<int> result = new List<int>();
        int blockStart = 0;
        int layerIndex = 0;
        for (int i = 0; i < ListT.Count; i++) {
            result.Insert(rd.Next(blockStart, result.Count + 1), ListT[i]);
            if (result.Count >= layerCounts[layerIndex] + blockStart) {
                blockStart += layerCounts[layerIndex];
                layerIndex++;
            }
        }
        return result;
    }

    public List<int> RandomSortList(List<int> ListT) {//洗牌
        System.Random random = new System.Random();
        List<int> newList = new List<int>();
        // Sorts the caller's list in place; ascending order makes the last four values, which go
        // to the top layer, the four largest.
        ListT.Sort((x,y) => x.CompareTo(y));
        // Slots 0..topCount-1 match layer 0's tiles because Awake adds allTiles layer by layer.
        int topCount = layers[0].childCount;
        for (int i = 0; i < ListT.Count; i++) {//强制替换1层里面的图标
            // The last four values go into the first topCount slots, the children of layer 0, unless
            // the list is short enough that i <= topCount.
            if (i < ListT.Count - 4 || i <= topCount) { //最上层的卡不允许有4个已上的
                newList.Insert(random.Next(newList.Count + 1), ListT[i]);
            } else {
                newList.Insert(random.Next(topCount), ListT[i]);
            }                
        }
        // Gives the first two bright tiles the same type by swapping the second one's slot with
        // the last other slot holding the first one's type. Example: first holds 4, second holds
        // 7, slot 9 holds 4, so slots second and 9 swap. This uses allTiles positions, and if no
        // other 4 exists nothing changes.
        if (allBrightTiles.Count > 1 ) {
            var firstIndex = allTiles.FindIndex(x => x == allBrightTiles[0]);
            var secondIndex = allTiles.FindIndex(x => x == allBrightTiles[1]);
            if (newList[firstIndex] != newList[secondIndex]) {
                int sameIndex = -1;
                for (int i = 0; i < newList.Count; i++) {
                    if (i != firstIndex && newList[i] == newList[firstIndex])
                        sameIndex = i;
                }
                if (sameIndex != -1)
                    newList = Swap<int>(newList, secondIndex, sameIndex);
            }
        }       
        return newList;
    }

    /// <summary>
    /// Swaps in place and returns the same list instance.
    /// </summary>
    List<T> Swap<T>(List<T> list, int index1, int index2) {
        T temp = list[index1];
        list[index1] = list[index2];
        list[index2] = temp;
        return list;
    }
    #endregion 

    /// <summary> 当单位更新时，更新所有单位的状态和碰撞点 </summary>
    void UpdateGrey(int t) {
        if (t == layers.Count - 1) {
            UpdateCollider();
        }
    }
    /// <summary> 更新单位碰撞状态 </summary>
    public void UpdateCollider() {
        allBrightTiles.Clear();
        for (int i = 0; i < allTiles.Count; i++) {
            allTiles[i].luckTrigger = true;
            allTiles[i].SetKeeps();
            if (!allTiles[i].isGray)
                allBrightTiles.Add(allTiles[i]);
        }
        if (MyGameInfo.Instance.playerLevel > 3)
            TileButton.CanTouch = true;
        StartCoroutine(CheckCanClick());
    }

    /// <summary> 撤销时撤销上一次的操作 </summary>
    public void WithdrawTileUpdate() {
        
    }

    /// <summary> 刷新关卡 </summary>
    public void UpdateGame() {
        Debug.Log("count:"+ allBrightTiles.Count);
        if (allBrightTiles.Count == 1 || allTiles.Count == 2) { //只剩一张牌移动另一张
            allTiles[1].transform.parent.position = allTiles[0].transform.parent.position +new Vector3(1.3f,0f,0f);
        } else {
            allTypes = RandomSortList(allTypes);
        }
        Init();
        AudioController.Play("update");
    }
    /// <summary> 撤销按钮 </summary>
    public void WithdrawTile() {
        MyGameManager.Instance.WithdrawTile();
    }
    /// <summary> 提示按钮 </summary>
    public void GameHint() {
        MyGameManager.Instance.Hint();
    }
    /// <summary> 重置按钮 </summary>
    public void RestartGame() {
        SceneManager.LoadScene(0);
    }

    /// <summary> 删除该单位 </summary>
    public void DestroyTile(TileButton tile) {
        allTiles.Remove(tile);
        allTypes.Remove(tile.type);
        allBrightTiles.Remove(tile);
        if (allTiles.Count == 0) {
            isAllRemove = true;
        }
    }
    /// <summary> 添加单位 </summary>
    public void AddTileToLayer(TileButton tile) {
        allTypes.Add(tile.type);
        allTiles.Add(tile);
    }

    /// <summary>
    /// For each requested type, HintUp is called on the first tile in allTiles with that type; a
    /// repeated type hits the same tile again.
    /// </summary>
    public void ClickTiles(List<int> types) {//提示按钮
        for (int i = 0; i < types.Count; i++) {
            for (int j = 0; j < allTiles.Count; j++) {
                if (allTiles[j].type == types[i]) {
                    allTiles[j].HintUp();
                    break;
                }
            }
        }
    }

    /// <summary> 返回提示块 </summary>
    public bool HintTile() {
        for (int i = 0; i < allBrightTiles.Count;) {
            var list = allBrightTiles.FindAll(x => x.type == allBrightTiles[i].type);
            if (list.Count > 1) {
                for (int j = 0; j < 2; j++) {
                    list[j].MouseUp();                    
                }
                return true;
            }
            i++;
        }
        return false;
    }

    /// <summary> 当撤销移动时，更新状态 </summary>
    public void WithdrawTile(TileButton tile) {
        for (int i = 0; i < allTiles.Count; i++) {
            allTiles[i].OnWithdrawTile(tile);
        }
    }

    /// <summary> 取出最上层的瓦片 </summary>
    public List<TileButton> GetGuideTiles() {
        List<TileButton> tiles = new List<TileButton>();
        for (int i = 0; i < 3; i++) {
            tiles.Add(allTiles[i]);
        }
        return tiles;
    }

    /// <summary> 设置瓦片是否开启碰撞体 </summary>
    public void SetAllTilesClick(bool b) {
        for (int i = 0; i < allTiles.Count; i++) {
            allTiles[i].SetCollider(b);
        }
    }

    /// <summary> 设置某张牌开启碰撞体 </summary>
    public void SetClickTile(int index) {
        allTiles[index].SetCollider(true);
    }

    /// <summary> 计算最大最小矩形 </summary>
    public void UpdateArea() {
        float maxX = 0; float minX = 0; float maxY = 0; float minY = 0;
        allBrightTiles.Clear();
        for (int i = 0; i < allTiles.Count; i++) {
            Vector2 tilePos = allTiles[i].transform.position;
            if (tilePos.x >= maxX)
                maxX = tilePos.x;
            if (tilePos.x < minX)
                minX = tilePos.x;
            if (tilePos.y >= maxY)
                maxY = tilePos.y;
            if (tilePos.y < minY)
                minY = tilePos.y;
            if (!allTiles[i].isGray)
                allBrightTiles.Add(allTiles[i]);
        }

        Vector2 center = new Vector2((maxX + minX)/ 2, (maxY + minY) / 2);
        float orthographicSize = maxX - minX;       
        MyGameManager.Instance.SetCameraData(center, orthographicSize);
        StartCoroutine(CheckCanClick());
    }
    /// <summary> 当点击一个方块时，消除相应方块 </summary>
    public void SetBrightTile(TileButton tile) {

    }

   


    /// <summary> 防止相同方块消除时结束游戏 </summary>
    IEnumerator CheckCanClick() {
        // Waits for the frame to finish so coverage updates made this frame are counted.
        yield return new WaitForEndOfFrame();
        List<int> typeList = new List<int>();
        int repeats = -1;
        // repeats stays -1 only when no type repeats among bright tiles; types [2,5,2] raise it
        // to 0 and skip the reshuffle.
        for (int i = 0; i < allBrightTiles.Count; i++) {
            if (typeList.Count > 0) {
                if (typeList.Contains(allBrightTiles[i].type)) {
                    repeats++;
                }
            }
            typeList.Add(allBrightTiles[i].type);
        }
        // A board with tiles left but no uncovered pair triggers a reshuffle.
        if (repeats == -1 && !isAllRemove) { 
            UpdateGame();
        }
    }
}
