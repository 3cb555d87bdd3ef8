/*
 * Drives a single tile. It sets sorting for the icon and effects and collects the touching tiles
 * on the same or a higher layer into keepTiles through 2D triggers, until luckTrigger freezes that
 * list. From keepTiles it decides whether the tile is covered and grayed. Taps go to
 * MyGameManager, and undo tweens the tile's holder (its parent transform) back. Start subscribes
 * to the manager's click and withdraw events, OnDestroy unsubscribes, and the static CanTouch
 * gates all taps.
 */
using System.Collections.Generic;
using UnityEngine;
using Util;
using System;
using DG.Tweening;

public class TileButton : MonoBehaviour {
    /// <summary>
    /// Sibling index stored by InitOrder and restored when the tile returns.
    /// </summary>
    [HideInInspector]
    public int defultOrder;
    [HideInInspector]
    public string defultOrderLayer;
    [HideInInspector]
    public int type = 0;

    public SpriteRenderer sprenderer;
    public SpriteRenderer eff1;
    public SpriteRenderer eff2;    

    Tween tween;
    /// <summary>
    /// Numeric sorting layer from SetOrderLayer; a higher value draws above and counts as covering.
    /// </summary>
    int sortingLayer;

    /// <summary>
    /// Tiles touching this one; SetKeeps may replace entries with null instead of removing them.
    /// </summary>
    public List<TileButton> keepTiles;
    /// <summary>
    /// Snapshot filled by SetAllKeep so that undo can re-add a tile that once covered this one.
    /// </summary>
    public List<TileButton> allKeepTiles;
    public bool luckTrigger;
    public bool isGray;
    bool isDestory;

    Vector3 defultPos;
    Transform defultParent;

    public Transform pitch;
    public Transform tuow;

    /// <summary>
    /// The holder's parent and position are recorded, so each tile must sit under a holder
    /// transform.
    /// </summary>
    void Awake() {
        keepTiles = new List<TileButton>();
        allKeepTiles = new List<TileButton>();
        luckTrigger = false;
        isGray = false;
        isDestory = false;
        defultParent = transform.parent.parent;
        defultPos = transform.parent.position;
    }

    void Start() {
        MyGameManager.Instance.OnClickTile += Instance_OnClickTile;
        MyGameManager.Instance.OnWithdrawTile += Instance_OnWithdrawTile;
    }

    private void Instance_OnWithdrawTile() {
        if (allKeepTiles.Contains(MyGameManager.Instance.withdrawTile)) {
            keepTiles.Add(MyGameManager.Instance.withdrawTile);
            UpdateGrey();
            UpdateCollider();
        }
    }

    public void OnWithdrawTile(TileButton tile) {
        if (allKeepTiles.Contains(tile)) {
            keepTiles.Add(tile);
            UpdateGrey();
            UpdateCollider();
        }
    }

    /// <summary>
    /// Drops any tiles the manager just destroyed from keepTiles and rechecks the gray state.
    /// </summary>
    private void Instance_OnClickTile() {
        if (keepTiles.Count >= 1) { 
            for (int i = 0; i < MyGameManager.Instance.destoryTiles.Count; i++) {
                if (keepTiles.Contains(MyGameManager.Instance.destoryTiles[i])) {
                    keepTiles.Remove(MyGameManager.Instance.destoryTiles[i]);
                    UpdateGrey();
                    UpdateCollider();
                }
            }
        }
        
    }

    /// <summary> 初始化 </summary>
    public void InitOrder(int i) {
        defultOrder = i;
        SetOrder(i);
    }

    /// <summary> 设置绘画顺序 </summary>
    public void SetOrder(int i) {
        if (sprenderer==null) {
            sprenderer = GetComponent<SpriteRenderer>();
        }
        sprenderer.sortingOrder = i;
        eff1.sortingOrder = i;
        eff2.sortingOrder = i;
    }
    /// <summary> 提升绘画顺序 </summary>
    public void SetMove(int i) {
        
        sprenderer.sortingOrder = i;
        sprenderer.sortingLayerName = "PicthLayer";        
        tuow.gameObject.SetActive(true);
        SetPitch(false);
    }

    /// <summary> 设置类型 </summary>
    public void SetType(int v) {
        type = v;
        sprenderer.sprite= Resources.Load<Sprite>("Icon/mj_"+v.ToString("d2"));
    }

    /// <summary> 设置渲染层级 </summary>
    public void SetOrderLayer(int n) {
        string layerStr = "Layer" + n;
        sprenderer.sortingLayerName = layerStr;
        sortingLayer = n;
        defultOrderLayer = sprenderer.sortingLayerName;
        eff1.sortingLayerName = layerStr;
        eff2.sortingLayerName = layerStr;
    }

    /// <summary> 移动，改变层级的渲染顺序 </summary>
    public void OnMoveToList() { 
        sprenderer.sortingLayerName = "PicthLayer";
        SetCollider(false);
    }

    /// <summary> 回到原始位置 </summary>
    public void OnBackTo() {
        transform.parent.DOMove(defultPos, 0.5f).OnComplete(() =>{
            CanTouch = true;
            MyGameManager.Instance.WithdrawUpdate();
            transform.parent.SetParent(defultParent);                
            sprenderer.sortingLayerName = defultOrderLayer;
            SetOrder(defultOrder);            
            SetCollider(true);
        });

    }

    public void OnBackTo2() {
        transform.parent.DOMove(defultPos, 0.5f).OnComplete(() =>
        {            
            transform.parent.SetParent(defultParent);
            sprenderer.sortingLayerName = defultOrderLayer;
            SetOrder(defultOrder);            
        });
    }

    /// <summary> Unity's collider message for a tap on this tile </summary>
    void OnMouseUpAsButton() {
        MouseUp();
    }

    /// <summary> 鼠标点击 </summary>
    public void MouseUp() { 
        if (CanTouch) {
            if (isGray) {
                Shake();
                for (int i = 0; i < keepTiles.Count; i++) {
                    if (keepTiles[i]!=null) {
                        keepTiles[i].Shake();
                    }
                }
            } else {
                SetPitch(true);
                MyGameManager.Instance.ClickTile(this);
                AudioController.Play("clickTile");
            }
        }
        
    }

    /// <summary>
    /// A new shake is skipped while one plays: 0.5s around z with strength 20, vibrato 10 and
    /// randomness 90.
    /// </summary>
    public void Shake() {
        if (tween != null && tween.IsPlaying()) {
            return;
        }
        Vector3 s3 = new Vector3(0, 0, 20f);
        tween = transform.DOShakeRotation(0.5f, s3,10,90);
    }

    public void SetPitch(bool b) { 
        if (!isDestory) {
            pitch.gameObject.SetActive(b);
        }
                
    }

    /// <summary> 提示样式 </summary>
    public void HintUp() { 
        MyGameManager.Instance.ClickTile(this);
        SetGrey(false);
    }

    /// <summary>
    /// The other collider must carry a TileButton. Once luckTrigger is set, physics no longer
    /// changes keepTiles.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D collision) {
        if (luckTrigger) {
            return;
        }
        TileButton t = collision.transform.GetComponent<TileButton>();
        if (t.sortingLayer >= sortingLayer) {
            keepTiles.Add(t);
        }
    }

    private void OnTriggerExit2D(Collider2D collision) {
        if (luckTrigger) {
            return;
        }
        TileButton t = collision.transform.GetComponent<TileButton>();
        if (t.sortingLayer >= sortingLayer) {
            keepTiles.Remove(t);
        }
    }

    public void KeepMoveOne(TileButton tile) {
    }

    /// <summary>
    /// A higher-layer tile more than 0.8 away in x or 0.9 in y is nulled, so an offset of (0.85,
    /// 0.2) is dropped. A same-layer tile 1 unit or more away is nulled.
    /// </summary>
    public void SetKeeps() {
        for (int i = 0; i < keepTiles.Count; i++) {
            if (keepTiles[i]!=null && keepTiles[i].sortingLayer > sortingLayer) {
                var x = Math.Abs(keepTiles[i].transform.position.x - this.transform.position.x);
                var y = Math.Abs(keepTiles[i].transform.position.y - this.transform.position.y);
                if (x > 0.8f || y > 0.9f) {
                    keepTiles[i] = null;
                    continue;
                }
            } else if (keepTiles[i] != null && keepTiles[i].sortingLayer == sortingLayer) {
                var x = Vector3.Distance(this.transform.position, keepTiles[i].transform.position);
                if (x >= 1f) {
                    keepTiles[i] = null;
                    continue;
                }
            }
        }
        UpdateGrey();
    }
    /// <summary> 判断当前方块是否需要被遮住 </summary>
    public void UpdateGrey() {
        int neighbours = 0;
        for (int i = 0; i < keepTiles.Count; i++) {            
            if (keepTiles[i] != null) {
                if (keepTiles[i].sortingLayer > sortingLayer) {
                    SetGrey(true);
                    return;
                }
                neighbours++;
                if (neighbours >= 2) {
                    SetGrey(true);
                    return;
                }
            }            
        }
        SetGrey(false);
    }

    /// <summary> 灰色 </summary>
    public void SetGrey(bool b) {
        if (b) {
            sprenderer.color = Color.gray;
            isGray = true;
        } else {
            sprenderer.color = Color.white;
            isGray = false;
        }
    }

    /// <summary> 失败时指定效果 </summary>
    public void Failing() {
        sprenderer.DOColor(Color.gray, 0.3f).SetEase(Ease.Linear);
    }

    public void UpdateCollider() {
        
    }

    /// <summary> 设置所有接触过的碰撞体，方便撤销功能 </summary>
    public void SetAllKeep() {
        for (int i = 0; i < keepTiles.Count; i++) {
            allKeepTiles.Add(keepTiles[i]);
        }
    }

    /// <summary> 设置碰撞体开与关 </summary>
    public void SetCollider(bool b) {
        GetComponent<BoxCollider2D>().enabled = b;
    }

    /// <summary> 删除 </summary>
    public void Remove() {
        SetCollider(false);
        isDestory = true;
        Destroy(transform.parent.gameObject, 1.5f);
    }

    /// <summary>
    /// Shared by every tile; LevelControll and OnBackTo set CanTouch.
    /// </summary>
    public static bool OnDownTile = false;
    public static bool CanTouch = true;

    /// <summary>
    /// Unsubscribing stops the manager's events from calling into a destroyed tile.
    /// </summary>
    private void OnDestroy() {
        MyGameManager.Instance.OnClickTile -= Instance_OnClickTile;
        MyGameManager.Instance.OnWithdrawTile -= Instance_OnWithdrawTile;
    }
}
