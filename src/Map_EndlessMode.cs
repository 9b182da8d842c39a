/*
 * Drives the endless-mode map screen. On enable it builds the track once and, after a short delay,
 * places the marker by the current stage year. HandleEnterMap picks the right-side nodes from the
 * passed years and the year within the cycle: the buff page at year 0, a shop two years before the
 * cycle ends, a boss in the last year, and otherwise one Normal node plus one weighted random
 * node. HandleClick slides the picked node's look into the Left slot, and after ClickAniDuration
 * OnNodeClick saves and opens the matching page. GetMapNodeType carries its weights in NowTypeRate
 * from one pick to the next.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.UI;
using Manager;

/// <summary>
/// 无尽模式专属节点
/// </summary>
public class Map_EndlessMode : MonoBehaviour
{
    public GameObject GO_Btn_GiveupEndlessMode;
    public GameObject GO_ChooseBuffPage;
    public GameObject GO_EndlessEndTip;
    public GameObject GO_EndlessTip;
    bool isInit; // 保证Init只运行一次

    /// <summary>
    /// Years within a cycle run from 0 to EndlessOneCircle-1; with 8, year 6 is the shop and year 7
    /// the boss.
    /// </summary>
    public int EndlessOneCircle=8; // 年份不会真的循环 一个轮回为此定值
    [Header("地图节点")]
    public Map_EndlessNodeDisplay Left;
    public Map_EndlessNodeDisplay SteadyLeft;
    public Map_EndlessNodeDisplay RightUp;
    public Map_EndlessNodeDisplay RightDown;
    public Map_EndlessNodeDisplay RightMiddle;
    public Map_EndlessNodeDisplay Boss;
    
    [Header("节点概率")]
    [Tooltip("类型概率  未知 普通 宝箱 商店 灾年")]
    public int[] OriginTypeRate = new int[] { 0, 0, 0, 0, 90 };
    [Tooltip("各个类型概率补偿  未知 普通 宝箱 商店 灾年")]
    public int[] TypeRateCompensate = new int[] { 0, 0, 5, 5, 0 }; // 非灾年的节点概率增加值  未知 普通 宝箱 商店 灾年
    /// <summary>
    /// Read and rewritten by GetMapNodeType to stop a chest or shop from repeating back to back and
    /// to decide which compensations apply.
    /// </summary>
    public MapNodeType LastNodeType = MapNodeType.Normal; //上一次的节点
    [Header("距离boss的显示")]
    public MapEndlessTrack Prefab_Track;
    public Transform TrackParent;
    public Sprite Sprite_ShopIcon;
    public Sprite Sprite_BossIcon;

    /// <summary>
    /// Filled by InitTrack; DisplayDistanceToBosse indexes it by year minus 2.
    /// </summary>
    [HideInInspector] public List<MapEndlessTrack> Tracks;
    public TrackNowPos NowPosTriangle;
    public Transform BeginTrack; // 轨道起点 开始无尽的第一段
    public float ClickAniDuration = 0.3f;

    int NowYear => GameFlowManager.instance.NowStageYear;
    /// <summary>
    /// Init copies OriginTypeRate into it, so it must already hold at least that many items;
    /// GetMapNodeType rebuilds it if it is null or the wrong length.
    /// </summary>
    public int[] NowTypeRate;

    PendantInfo LastBoss; // 上一次刷新出来的BOSS 下一次剔除此选项

    void OnEnable()
    {
        // Init returns early after its first run, so a later enable only moves the marker.
        Init();
        //延后 间距受layout重构
        DOVirtual.DelayedCall(0.2f, () => DisplayDistanceToBosse());
    }
    /// <summary> 初始化轨道与概率 </summary>
    public void Init() {
        if (isInit) return;
        // The threshold is the sum of NodeNum plus two per entry. At or below it the run is still
        // in its first pass, and the tip shows only when the current node type is not Normal.
        if (MapManager.instance.NowNodeType != MapNodeType.Normal && GameFlowManager.instance.PassedYears <= MapManager.instance.NodeNum.Sum() + MapManager.instance.NodeNum.Count * 2) {
            GO_EndlessTip.SetActive(true);  // 一周目第一次开始显示提示
        }

        isInit = true;
        InitTrack();
        Array.Copy(OriginTypeRate, NowTypeRate, OriginTypeRate.Length);
    }
    [Button]
    public void HandleEnterMap() {
        // Within that same first-pass threshold, every node is hidden and only a Normal middle
        // node is offered.
        if (GameFlowManager.instance.PassedYears <= MapManager.instance.NodeNum.Sum() + MapManager.instance.NodeNum.Count*2) {
            DisactiveAllNodes();
            RightMiddle.gameObject.SetActive(true);
            RightMiddle.SetType(MapNodeType.Normal);
            RightMiddle.Appear(false);
        }
        else if (NowYear == 0) {
            // Year 0 opens the buff page instead of showing nodes; FinishChooseBuff shows the
            // Normal node once the choice is confirmed.
            GO_ChooseBuffPage.SetActive(true);
        } else if (NowYear == EndlessOneCircle - 2) {
            // With EndlessOneCircle at 8, this branch is year 6 (shop) and the next is year 7
            // (boss).
            DisactiveRightNodes();
            RightMiddle.gameObject.SetActive(true);
            RightMiddle.SetType(MapNodeType.Shop);
            RightMiddle.Appear(true);
        }else if (NowYear == EndlessOneCircle - 1) {
            DisactiveRightNodes();
            Boss.gameObject.SetActive(true);
            var currentBoss = GetBoss();
            // Stored before display so that the next GetBoss leaves this boss out.
            LastBoss = currentBoss;
            Boss.SetBossData(currentBoss);
            Boss.Appear(true);
        }
        else {
            DisactiveRightNodes();
            RightDown.gameObject.SetActive(true);
            RightUp.gameObject.SetActive(true);
            RightUp.Appear(true);
            RightDown.Appear(true);

            // The int overload returns 0 or 1, so either side takes the fixed Normal node with
            // even odds while the other takes the weighted pick.
            if (UnityEngine.Random.Range(0,2)==0) {
                RightDown.SetType(MapNodeType.Normal);
                RightUp.SetType(GetMapNodeType());
            }
            else {
                RightDown.SetType(GetMapNodeType());
                RightUp.SetType(MapNodeType.Normal);
            }
        }
    }

    public void FinishChooseBuff() {
        GO_ChooseBuffPage.SetActive(false);
        DisactiveRightNodes();
        RightMiddle.gameObject.SetActive(true);
        RightMiddle.SetType(MapNodeType.Normal);
        RightMiddle.Appear(true);
    }

    /// <summary> 最终调用这个 </summary>
    /// <param name="needInvoke">需要执行OnNodeClick</param>
    /// <param name="bossData">boss的数据 type=boss才有</param>
    public void HandleClick(MapNodeType type, string id, bool needInvoke = true, PendantInfo bossData = null)
    {
        // An unknown id logs an error and gives null.
        Map_EndlessNodeDisplay node = GetEndlessNodeByID(id);
        // The unpicked side of the up/down pair turns black.
        if (node == RightUp) {
            RightDown.ToBlack();
        } else if (node == RightDown) {
            RightUp.ToBlack();
        }
        SteadyLeft.gameObject.SetActive(Left.gameObject.activeInHierarchy);
        // Without invoke, the node gets its type or boss data first so Left copies the right look;
        // this path plays the move but runs no click logic.
        if (!needInvoke) {//SetType 如果是boss的话 需要传入bossdata boss有很多需要显示的信息
            if (bossData == null) node.SetType(type);
            else node.SetBossData(bossData);
        }
        // Order matters: SteadyLeft takes Left's current look before Left is overwritten by the
        // clicked node, so the earlier node stays visible behind the one sliding in.
        SteadyLeft.CopyView(Left);
        Left.gameObject.SetActive(true);
        Left.CopyView(node);
        Left.MoveToLeft();
        SteadyLeft.ToBlack();
        if (needInvoke) {
            //移动到left那里需要时间 延后执行点击
            DOVirtual.DelayedCall(ClickAniDuration, delegate
            {
                // Errors thrown in the delayed callback are caught and logged here.
                try
                {
                    OnNodeClick(type);
                }
                catch (Exception e)
                {
                    Debug.LogError("OnNodeClick 出错: "+e);
                }

            });
        }
    }
    /// <summary> 给走轨道动画的节点绑定的事件 相当于 MapManager的OrderUnOpen()和OrderOpen() </summary>
    public void OnNodeClick(MapNodeType type)
    {
        MapManager.instance.NowNodeType=type;
        MapManager.instance.Btn_BackShop.SetActive(false);
        // Every listed case saves. Chest and shop also add a passed year, disaster rolls its
        // disaster before saving, and normal, disaster and boss close the map with the default, 1
        // or 2. Unknown matches no case and only sets NowNodeType and writes the log.
        switch (type) {
            case MapNodeType.Normal:
                Save(type);
                MapManager.instance.CloseMap();
                break;
            case MapNodeType.Chest:
                MapManager.instance.BoxEventPage();
                // 只进入宝箱事件页面，一年后在宝箱事件页面离开后进行后续步骤
                Save(type);
                GameFlowManager.instance.AddPassedYear();
                break;
            case MapNodeType.Shop:
                Save(type);
                GameFlowManager.instance.AddPassedYear();
                MapManager.instance.OpenAllShop();
                break;
            case MapNodeType.Debuff:
                MapManager.instance.RandomDisaster();
                Save(type);
                MapManager.instance.CloseMap(1);
                break;
            case MapNodeType.Boss:
                Save(type);
                MapManager.instance.OpenBoss();
                MapManager.instance.CloseMap(2);
                break;
        }

        // Runs after every case, logging current health against its limit.
        MapManager.instance.AppendNodeLog($"当前血量为{GameFlowManager.instance.Health}/{GameFlowManager.instance.HealthLimit}");
    }

    void Save(MapNodeType type)
    {
        // The archive is backed up first. Land buffs are cleared before the save event is
        // broadcast and the extra keys are written, then restored, so that save is written while
        // they are cleared.
        SaveManager._instance.BackupArchive();
        LandManager.instance.ClearLandBuffs();
        GameSave save = Manager.Events.GameSave;
        save.path = SaveManager._instance.ArchiveSavePath;
        EventManager.Broadcast(save);
        // These keys go to the same archive path that was just broadcast.
        ES3.Save("LastNodeType", type,save.path);
        ES3.Save("IsConclusion", false,save.path);
        ES3.Save("CharacterIndex", DataManager.instance.NowCharacter,save.path);
        ES3.Save("ThisGameTime", GameManager.instance.PassedTime,save.path);
        LandManager.instance.RestoreLandBuffs();
    }



    public void DisactiveAllNodes() {
        Left.gameObject.SetActive(false);
        SteadyLeft.gameObject.SetActive(false);
        DisactiveRightNodes();

    }

    public void DisactiveRightNodes() {
            RightUp.gameObject.SetActive(false);
            RightDown.gameObject.SetActive(false);
            RightMiddle.gameObject.SetActive(false);
            Boss.gameObject.SetActive(false);
    }

    /// <summary> 轨道到BOSS的距离 ,有2个轨道节点是商店和boss </summary>
    public void InitTrack() {

        Tracks.Clear();
        // With EndlessOneCircle at 8 this makes 7 segments, i = 0 to 6: index 5 gets the shop icon
        // and index 6 the boss icon.
        for (var i = 0; i < EndlessOneCircle - 1; i++) {
            var track = Instantiate(Prefab_Track, TrackParent);
            if (i == EndlessOneCircle - 3) {
                track.SetIcon(true,Sprite_ShopIcon);
            } else if (i == EndlessOneCircle - 2) {
                track.SetIcon(true, Sprite_BossIcon);
            } else {
                track.SetIcon(false, null);
            }
            Tracks.Add(track);
        }
        
        //Layout 的任何变化都需要重建
        LayoutRebuilder.ForceRebuildLayoutImmediate(TrackParent.GetComponent<RectTransform>());
    }
    /// <summary> 根据当前轮回 显示距离Boss多少次更新 </summary>
    [Button]
    public void DisplayDistanceToBosse() {
        var nowEndlessYear = GameFlowManager.instance.NowStageYear;
        // Years 0 and 1 both sit at the track start. Year y from 2 to EndlessOneCircle sits at the
        // right edge of segment y-2, so year 5 uses Tracks[3] and year 8 uses the last segment.
        // Later years leave the marker where it is.
        if (nowEndlessYear==0 || nowEndlessYear==1) {
            NowPosTriangle.MoveToX(TrackParent.InverseTransformPoint(BeginTrack.position).x);
        }
        else if(nowEndlessYear<=EndlessOneCircle) {
            NowPosTriangle.MoveToX(TrackParent.InverseTransformPoint(Tracks[nowEndlessYear-2].RightLine.position).x);
        }
    }

    /// <summary> 获取节点类型 </summary>
    public MapNodeType GetMapNodeType() {
        // A changed array length resets the accumulated weights to the originals.
        if (NowTypeRate == null || NowTypeRate.Length != OriginTypeRate.Length) {
            NowTypeRate = new int[OriginTypeRate.Length];
            OriginTypeRate.CopyTo(NowTypeRate, 0);
        }

        // 载入动态更改的概率数组
        int[] tempMapTypeRate = new int[NowTypeRate.Length];
        NowTypeRate.CopyTo(tempMapTypeRate,0);
        // 排除上次生成的节点类型 
        var ChestIndex = 2;
        var ShopIndex = 3;
        var DebuffIndex = 4;
        // These exclusions touch only the copy: the last pick's chest or shop gets no weight, and
        // shop also gets none in the year before the fixed shop year (year 5 when the cycle is 8).
        if (LastNodeType == MapNodeType.Chest) {
            tempMapTypeRate[ChestIndex] = 0;
        }

        if (LastNodeType == MapNodeType.Shop || NowYear == EndlessOneCircle - 3) {
            tempMapTypeRate[ShopIndex] = 0;
        }

        // An all-zero sum returns Normal before any weight or LastNodeType changes.
        var sum = tempMapTypeRate.Sum();
        if (sum <= 0) return MapNodeType.Normal; // 除普通节点外都不符合 直接刷新普通节点
        var random = Common.CommonFunc.RandomInt(0, sum -1);
        var currentSum = 0;
        var nodeIndex = 0;
        // The first index whose running total exceeds random wins, so each index covers a span as
        // wide as its weight. With {0,0,5,5,80}, a random value of 0–4 gives chest, 5–9 gives shop
        // and 10 or above gives disaster.
        for (var i = 0; i < tempMapTypeRate.Length; i++) {
            currentSum += tempMapTypeRate[i];
            if (random < currentSum) {
                nodeIndex = i;
                break;
            }
        }
        MapNodeType type = (MapNodeType)nodeIndex;
        // 生成商店或宝箱都会导致灾年概率增加
        if (type == MapNodeType.Chest) {
            // A chest pick gives its built-up bonus back to disaster and resets chest, then shop
            // gains its compensation from disaster. From {0,0,5,5,80} after a disaster, a chest
            // pick gives disaster 85, chest 0, then shop 10 and disaster 80, so the total stays
            // 90.
            NowTypeRate[DebuffIndex] += NowTypeRate[ChestIndex]-OriginTypeRate[ChestIndex]; 
            NowTypeRate[ChestIndex] = OriginTypeRate[ChestIndex];
            if (LastNodeType != MapNodeType.Shop) {
                NowTypeRate[ShopIndex] += TypeRateCompensate[ShopIndex];
                NowTypeRate[DebuffIndex] -= TypeRateCompensate[ShopIndex];
            }
        } else if (type == MapNodeType.Shop) {
            NowTypeRate[DebuffIndex] += NowTypeRate[ShopIndex]-OriginTypeRate[ShopIndex];
            NowTypeRate[ShopIndex] = OriginTypeRate[ShopIndex];
            // A shop pick mirrors the chest case, with chest gaining its compensation unless the
            // last pick was a chest.
            if (LastNodeType != MapNodeType.Chest) {
                NowTypeRate[ChestIndex] += TypeRateCompensate[ChestIndex];
                NowTypeRate[DebuffIndex] -= TypeRateCompensate[ChestIndex];
            }
        } else {
            // Any other pick moves weight from disaster to chest and shop, except for whichever of
            // them was picked last. From the defaults, a first disaster pick gives {0,0,5,5,80}.
            if (LastNodeType != MapNodeType.Chest) {
                NowTypeRate[ChestIndex] += TypeRateCompensate[ChestIndex];
                NowTypeRate[DebuffIndex] -= TypeRateCompensate[ChestIndex];
            }
            if (LastNodeType != MapNodeType.Shop) {
                NowTypeRate[ShopIndex] += TypeRateCompensate[ShopIndex];
                NowTypeRate[DebuffIndex] -= TypeRateCompensate[ShopIndex];
            }
        }

        // Kept for the next call's exclusions and compensations.
        LastNodeType = type;
        return type;
    }

    public PendantInfo GetBoss() {
        // At endless stage 0 the dedicated endless boss is returned; after that, a random boss of
        // the current game stage is chosen, excluding any with LastBoss's Name.
        if (GameFlowManager.instance.EndlessStage == 0) {
            return DataManager.instance.GetEndlessBoss();
        }
        List<PendantInfo> allBoss = DataManager.instance.GetBoss(GameFlowManager.instance.GameStage);
        if (LastBoss != null) allBoss = allBoss.Where(b => b.Name!= LastBoss.Name).ToList(); //剔除和上次重复BOSS
        // Throws rather than returning null when no boss is left.
        if (allBoss.Count==0) throw new Exception("[Map_EndlessMode]GetBoss Boss列表为");
        //随机选取
        return allBoss[Common.CommonFunc.RandomInt(0, allBoss.Count - 1)];
    }

    
    /// <summary>
    /// Maps the ids passed to HandleClick onto the six node fields.
    /// </summary>
    private Map_EndlessNodeDisplay GetEndlessNodeByID(string id) {
        switch (id)
        {
            case "Left":
                return Left;
            case "SteadyLeft":
                return SteadyLeft;
            case "RightUp":
                return RightUp;
            case "RightDown":
                return RightDown;
            case "RightMiddle":
                return RightMiddle;
            case "Boss":
                return Boss;
            default:
                Debug.LogError("GetEndlessNodeByID: No node with ID " + id + " found.");
                return null;
        }
    }

    [Button]
    //测试无尽节点生成概率 
    public void TestSixTimes()
    {
        string results = "";
        int chestCount = 0, shopCount = 0, debuffCount = 0;
        for (int i = 0; i < 6; i++)
        {
            var type = GetMapNodeType();
            if (type == MapNodeType.Chest)
            {
                results += "宝箱 ";
                chestCount++;
            }
            else if (type == MapNodeType.Shop)
            {
                results += "商店 ";
                shopCount++;
            }
            else if (type == MapNodeType.Debuff)
            {
                results += "灾年 ";
                debuffCount++;
            }
        }
        Debug.Log("无尽特殊节点测试: " + results + $"Chest: {chestCount}, Shop: {shopCount}, Debuff: {debuffCount}");
    }
}
