/*
 * Builds, shows and saves a node map split into stages; the stage-boundary helpers read the first
 * three NodeNum entries. GenerateMap lays random branching paths column by column into Map, an
 * adjacency list keyed by (column, row), and into Nodes. It then gives each node a type from fixed
 * column rules plus weighted rolls, re-rolls neighbours that clash, draws a boss per stage with a
 * distinct name, and passes everything to ShowMap, which creates and links Map_NodeDisplay
 * objects. Nodes, Map and Dic_NodeDisplay are shared state, so ShowMap must run after generation
 * or loading and before Save reads display flags. The class also opens and closes the map page and
 * resolves question-mark nodes with a growing-weight table. It drives the event screen tweens,
 * records visited nodes and forwards endless-mode clicks to Map_EndlessMode. Save and Load are
 * subscribed to the game's save events in Start and go through ES3.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common;
using DG.Tweening;
using Manager;
using NaughtyAttributes;
using UnityEngine;
using FMODUnity;
using UnityEngine.Localization.Settings;
public class MapManager : MonoBehaviour
{
    //地图节点数配置
    [Tooltip("每层的节点数")]
    public List<int> NodeNum;
    /// <summary>
    /// One boss per stage, indexed by GetStage; AssignBoss overwrites each existing slot, so the
    /// list length set in the inspector decides how many bosses are drawn.
    /// </summary>
    public List<PendantInfo> BossData = new List<PendantInfo>();
    /// <summary>
    /// Every map node, bosses included; a branch's end column only enters this list once it starts
    /// another edge, or through AssignMapNodeType for the final boss. Map holds each node's
    /// outgoing edges by position.
    /// </summary>
    public List<MapNode> Nodes;
    //地图生成配置等等
    [HorizontalLine(2, EColor.Red)]
    public Dictionary<Vector2Int, List<Vector2Int>> Map = new Dictionary<Vector2Int, List<Vector2Int>>();

    /// <summary>
    /// Weights for each column step in GenerateFromStartToEnd: a roll in 1..sum picks straight,
    /// then up (row −1), then down (row +1) by cumulative ranges.
    /// </summary>
    [Header("地图生成参数配置")] [Tooltip("直线选择权重")]
    public int LineSelectWeight = 1;
    [Tooltip("上方选择权重")]
    public int UpSelectWeight = 1;
    [Tooltip("下方选择权重")]
    public int DownSelectWeight = 1;
    [Tooltip("岔路数量最小值")]
    public int BranchMinNum = 2;
    [Tooltip("岔路数量最大值")]
    public int BranchMaxNum = 3;
    /// <summary>
    /// Highest row a path may reach; rows are clamped to 1..YearMaxNum and every stage's last
    /// column sits on row 3.
    /// </summary>
    [Tooltip("一年最大节点数量")]
    public int YearMaxNum = 5;
    //一节点对应一边数的关系
    private Dictionary<Vector2Int, MapNodeType> NodeTypeDic = new Dictionary<Vector2Int, MapNodeType>();
    /// <summary>
    /// Read cumulatively by RandomMapNodeType against a roll of 1 to 100; index i becomes
    /// (MapNodeType)i, so the order follows the enum, and a roll above the total throws.
    /// </summary>
    [Tooltip("各个类型概率  未知 普通 宝箱 商店 灾年 Boss")] public int[] TypeRate = new int[5] { 35, 30, 5, 20, 10 };


    //前端数据
    [HorizontalLine(2, EColor.Red)] 
    [Header("前端地图参数配置")] [Tooltip("间隔")]
    public Vector2 Padding;
    /// <summary>
    /// Extra horizontal gap ShowMap adds on each side of a boss column.
    /// </summary>
    [Tooltip("Boss间隔")]
    public Vector2 BossPadding;
    [Tooltip("X坐标起点")]
    public float PosXStart;
    [Tooltip("y坐标上方起点")]
    public float PosYStart;

    [Tooltip("地图节点图片")]
    public Sprite[] MapNodeSprites;
    [Tooltip("当前地图上的节点")]
    public List<Map_NodeDisplay> NowDisplayNodes;
    public Map_NodeDisplay Prefab_Node;
    public Transform Parent_Node;
    public List<Map_NodeDisplay> BossNode;
    /// <summary>
    /// Singleton set in Awake; the event-close callback below also reaches the map through it.
    /// </summary>
    public static MapManager instance;
    //这张图还有没有需要交互的节点
    public bool MapCanInteract;

    /// <summary>
    /// Display objects keyed by node position; rebuilt by ShowMap and read by Save and Load for
    /// each node's interact and passed flags.
    /// </summary>
    private Dictionary<Vector2Int, Map_NodeDisplay> Dic_NodeDisplay = new Dictionary<Vector2Int, Map_NodeDisplay>();
    public Transform Content; //地图Prefab

    //地图界面显示相关
    [Header("地图界面显示相关")]
    public TMPro.TextMeshProUGUI TMP_Year;
    /// <summary>
    /// Localized format string for the year label, filled in by UpdateView.
    /// </summary>
    private string Str_YearCount;
    public GameObject Page;
    public Animator Animator_UI;
    public UI_Shop UI_Shop;
    public GameObject Btn_Back;
    public GameObject Btn_BackShop;
    public Map_Slider Slider;
    /// <summary>
    /// True while the map is opened only to look at; CloseMap then skips starting a new year.
    /// </summary>
    public bool isForSee;
    /// <summary>
    /// Column and type of the node being played; GetUnknownType uses them to avoid repeating the
    /// current type and to block shops at set columns.
    /// </summary>
    public int NowNodeIndexX;
    public float NowNodePosX;
    public MapNodeType NowNodeType;
    //问号节点相关
    [HorizontalLine(2, EColor.Red)]
    [Header("问号相关")]
    [Tooltip("普通、宝箱、商店、灾年")] public int[] UnknownPossibility;
    /// <summary>
    /// Live weights for question-mark outcomes: buckets that miss grow by
    /// UnknownPossibilityIncrease out of RemainPossibility, and a bucket that hits drops back to
    /// its base.
    /// </summary>
    [SerializeField] private int[] NowUnknownPossibility;
    public int[] UnknownPossibilityIncrease;
    /// <summary>
    /// Part of 100 not yet given to any bucket; InitUnKnownPossibility subtracts the base weights
    /// from it.
    /// </summary>
    private int RemainPossibility = 100;
    //事件节点相关
    [HorizontalLine(2, EColor.Red)] 
    [Header("事件节点相关")]
    public GameObject EventPage;
    public GameObject EventScreen;
    public CameraManualRender EventCamera;
    public Transform EventScreenArrow;
    /// <summary>
    /// Id of the event on screen; EventTurn builds follow-up ids from it.
    /// </summary>
    public string NowEventID;
    public float EventScreenTime;
    public TMPro.TextMeshProUGUI TMP_EventTitle;
    public TMPro.TextMeshProUGUI TMP_EventContent;
    public UnityEngine.UI.Image Image_EventPic;
    public GameObject GO_DeleteOriginCard;
    public Spin Spin;
    public BingoAndScratch BingoAndScratchHandler;
    public List<Map_EventChoice> Choices;
    [Header("音效")]
    private FMOD.Studio.EventInstance SFX_EnterORExit;
    public EventReference SFX_EnterORExitEventPath;
    private Animator mapAnimator;
    /// <summary>
    /// Every event id shown, saved so Load can mark those events used again.
    /// </summary>
    private List<string> UsedEventID = new List<string>();
    //事件屏幕上下来相关
    public EventReference SFX_EventPageMove_Path;
    private FMOD.Studio.EventInstance SFX_EventPageMove;
    /// <summary>
    /// isDown tracks whether the event screen is lowered, seq is the single running screen tween
    /// (killed before each new one), and isEventClosing blocks EventUpOrDown while the close tween
    /// runs.
    /// </summary>
    private bool isDown = false;
    private Sequence seq;
    private bool isEventClosing;
    
    //宝箱节点
    [HorizontalLine(2, EColor.Red)] 
    [Header("宝箱节点")]
    public Display_Box display_Box;
    //存档和读档相关
    [Header("存档和读档相关")] 
    public string GameNodeLog;
    /// <summary>
    /// One record per visited node; AddNewNodeRecord fills an Unknow placeholder in place once its
    /// real type is known.
    /// </summary>
    public List<NodeRecord> NodeRecords;
    
    //无尽模式
    [Header("无尽模式")]
    public List<GameObject> GO_EndlessNeedDisactive;
    [Header("无尽模式")]
    public List<GameObject> GO_EndlessNeedActive;
    /// <summary>
    /// Gate for TryEnterEndlessMap: cleared when the endless entry step runs and set again on each
    /// endless node click, so the step runs once per click.
    /// </summary>
    private bool hasClickNode = true;
    public Map_EndlessMode EndlessModeHandler;
    public PendantInfo NextBossData;
    public EventReference BGM_Endless;
    private void Awake()
    {
        // Set in Awake, before any Start runs, so other components can use MapManager.instance
        // from their own Start.
        instance = this;
        mapAnimator = GetComponent<Animator>();
    }

    public void GetLocalization()
    {
        // Must run before UpdateView, which formats the year text with this string.
        Str_YearCount = LocalizationSettings.StringDatabase.GetLocalizedString("UI", "YearCount");
    }
    private void Start()
    {
        GetLocalization();
        UpdateView();
        SFX_EnterORExit = RuntimeManager.CreateInstance(SFX_EnterORExitEventPath);
        SFX_EventPageMove = RuntimeManager.CreateInstance(SFX_EventPageMove_Path);
        // Derives RemainPossibility from the base weights; a second call would subtract them
        // again.
        InitUnKnownPossibility();
        mapAnimator = GetComponent<Animator>();
        // Save and Load react to the game-wide save events from here on; OnDestroy removes the
        // same handlers.
        EventManager.AddListener<Manager.GameSave>(Save);
        EventManager.AddListener<Manager.GameLoad>(Load);
    }

    private void OnDestroy()
    {
        EventManager.RemoveListener<Manager.GameSave>(Save);
        EventManager.RemoveListener<Manager.GameLoad>(Load);
    }

    //1.生成路径，生成岔路，确定正常节点
    private int Stage1NodeNum => NodeNum[0];
    /// <summary>
    /// Cumulative last column of stages 1 to 3; with NodeNum {10,10,10} these are 10, 20 and 30,
    /// the boss column of each stage.
    /// </summary>
    private int Stage2NodeNum => NodeNum[1] + NodeNum[0];
    private int Stage3NodeNum => NodeNum[2] + NodeNum[1] + NodeNum[0];
    /// <summary>
    /// Clears the lists, lays several random branches per stage, then assigns types, checks
    /// neighbours, draws bosses and shows the map, in that order.
    /// </summary>
    public void GenerateMap()
    {
        // A pending load supplies its own map, so generation is skipped to keep Load's data.
        if (SaveManager._instance != null && SaveManager._instance.NeedLoad)
        {
            return;
        }

        NodeRecords = new List<NodeRecord>();
        Nodes.Clear();
        Map.Clear();

        int NodeTypeNum = NodeNum.Count;
        // Columns are numbered from 1 across all stages; each stage spans NodeNum[i] columns
        // starting here.
        int startX = 1;
        //对于每一种类型的层生成分支路线
        for (int i = 0; i < NodeTypeNum; i++)
        {
            // Each branch starts on its stage's first column and ends on its last column at row 3,
            // so all branches of a stage meet at the boss node.
            int branchNum = CommonFunc.RandomInt(BranchMinNum, BranchMaxNum);
            int[] branchEnd = CommonFunc.GenerateRandomInt(1, 6, 4);
            for (int j = 0; j < branchNum; j++)
            {
                // The first branches take their start rows from branchEnd; any branch beyond its
                // length starts on a random row up to YearMaxNum.
                if(j < branchEnd.Length)
                GenerateFromStartToEnd(new MapNode(startX, branchEnd[j]), new MapNode(startX + NodeNum[i] - 1, 3));
                else
                {
                    GenerateFromStartToEnd(new MapNode(startX, CommonFunc.RandomInt(1, YearMaxNum)), new MapNode(startX + NodeNum[i] - 1, 3));
                }
            }

            startX += NodeNum[i];
        }

        // Types must exist before CheckMapNode compares neighbours, and ShowMap needs the final
        // boss node that AssignMapNodeType adds.
        AssignMapNodeType();
        CheckMapNode();
        AssignBoss();
        //3.没分配类型的节点再随机分配类型；分配完类型再检查
      
        //4.最先出场的加到场上
        ShowMap();
    }

    /// <summary>
    /// Re-rolls a successor's type while it repeats its predecessor's type (for Chest and above) or
    /// a type already given to a sibling successor; columns fixed by IsPosXSteady are never
    /// re-rolled, and after Stage2NodeNum repeated Unknow siblings are allowed.
    /// </summary>
    private void CheckMapNode()
    {
        // NodeTypeDic holds the working types so each re-roll is seen by later checks before being
        // copied back to Nodes.
        foreach (var node in Nodes)
        {
            NodeTypeDic[node.Pos] = node.NodeType;
        }

        foreach (var node in Nodes)
        {
            // Types already taken by earlier successors of the current node.
            nextNodeTypes = new List<MapNodeType>();
            if (Map.TryGetValue(node.Pos, out var toList))
            {
                foreach (var pos in toList)
                {
                    //一直重新随机直到符合规则：前两层  连着的节点类型不同
                    while ((node.NodeType >= MapNodeType.Chest && node.NodeType == NodeTypeDic[pos] && !IsPosXSteady(pos.x)) ||
                           ((NodeTypeDic[pos] != MapNodeType.Unknow || pos.x <= Stage2NodeNum) && 
                            nextNodeTypes.Contains(NodeTypeDic[pos]) && !IsPosXSteady(pos.x)))
                    {
                        // Re-rolled with the same column rules, so the new type is still one those
                        // rules allow for that column.
                        NodeTypeDic[pos] = GetMapNodeTypeWithRules(pos);
                        // Past 10 tries the loop breaks only when a sibling is already Unknow and
                        // the roll is Unknow again; otherwise it logs and keeps rolling.
                        count++;
                        if (count > 10)
                        {
                            if (nextNodeTypes.Contains(MapNodeType.Unknow) && NodeTypeDic[pos] == MapNodeType.Unknow)
                            {
                                break;
                            }

                            Debug.Log("MapTest!");
                        }
                    }

                    // count is a field, reset here so each successor gets its own try budget.
                    count = 0;
                    nextNodeTypes.Add(NodeTypeDic[pos]);
                    // Copies the settled type back onto the MapNode in Nodes.
                    ChangeNodeTypeInNodes(pos);
                }
            }
        }
    }
    //是否位于不随机的路线上
    private bool IsPosXSteady(int x)
    {
        // True for columns whose type is fixed by GetMapNodeTypeWithRules: each stage's first,
        // middle, second-to-last and last column, plus the column after the middle in the first
        // stage. With NodeNum[0] = 10 that is 1, 5, 6, 9 and 10; a second stage of 10 gives 11,
        // 15, 19 and 20.
        int startX = 1;
        for (int i = 0; i < NodeNum.Count; i++)
        {
            int start = startX;
            int end = start + NodeNum[i] - 1;

            // 起点
            if (x == start)
                return true;

            // 中间位置
            int mid = start + NodeNum[i] / 2 - 1;
            // The range checks discard positions that fall outside a stage when NodeNum[i] is very
            // small, e.g. a one-column stage gives mid = start − 1.
            if (mid >= start && mid <= end && x == mid)
                return true;

            // boss前一个
            int lastIndex = start + (NodeNum[i] - 2);
            if (lastIndex >= start && lastIndex <= end && x == lastIndex)
                return true;

            // 只有第一层才检查这个中间 +1 的不动位置
            if (start <= Stage1NodeNum)
            {
                int stop3 = start + NodeNum[i] / 2;
                if (stop3 >= start && stop3 <= end && x == stop3)
                    return true;
            }

            if (x == end) return true;

            startX += NodeNum[i];
        }
        return false;
    }

    /// <summary>
    /// Linear search; updates the first node at pos and stops.
    /// </summary>
    private void ChangeNodeTypeInNodes(Vector2Int pos)
    {
        for (int i = 0; i < Nodes.Count; i++)
        {
            if (Nodes[i].Pos == pos)
            {
                Nodes[i].NodeType = NodeTypeDic[pos];
                return;
            }
        }
    }

    /// <summary>
    /// nextNodeTypes and count are working state for CheckMapNode only; BossName collects the names
    /// AssignBoss has drawn.
    /// </summary>
    private List<MapNodeType> nextNodeTypes;
    private int count = 0;
    private HashSet<string> BossName;

    /// <summary>
    /// The last stage's boss column never starts an edge, so it is added here by hand; every node
    /// then gets a type from the column rules.
    /// </summary>
    private void AssignMapNodeType()
    {
        //加入一个全年 boss节点
        Nodes.Add(new MapNode(Stage3NodeNum, 3));
        // Sorted with MapNode's own ordering before types are rolled.
        Nodes.Sort();
        foreach (var node in Nodes)
        {
            node.NodeType = GetMapNodeTypeWithRules(node.Pos);
        }
    }

    /// <summary>
    /// Fixed columns are checked first, in this order, so an earlier rule wins when two coincide.
    /// With NodeNum {10,10,10}: Normal at 1 and 11, Unknow at 21, Chest at 5, 15 and 25, Shop at 6,
    /// 9, 19 and 29, Boss at 10, 20 and 30.
    /// </summary>
    private MapNodeType GetMapNodeTypeWithRules(Vector2 pos)
    {

        //一开始必然是战斗
        if (pos.x == 1 || pos.x == Stage1NodeNum + 1)
        {
            return MapNodeType.Normal;
        }

        //一开始必然是问号
        if (pos.x == Stage2NodeNum + 1)
        {
            return MapNodeType.Unknow;
        }

        //每一层中间必然是宝箱
        if (pos.x == NodeNum[0] / 2 || pos.x == Stage1NodeNum + NodeNum[1] / 2 || pos.x == Stage2NodeNum + NodeNum[2] / 2)
        {
            return MapNodeType.Chest;
        }

        //每一层结束前一个必然是商店
        if (pos.x == Stage1NodeNum - 1 || pos.x == Stage2NodeNum - 1 || pos.x == Stage3NodeNum - 1 || pos.x == NodeNum[0] / 2 + 1)
        {
            return MapNodeType.Shop;
        }

        if (pos.x == Stage1NodeNum || pos.x == Stage2NodeNum || pos.x == Stage3NodeNum)
        {
            return MapNodeType.Boss;
        }

        // Any other column takes a weighted roll, which the cases below pull back by column.
        var type = RandomMapNodeType();
        switch (type)
        {
            case MapNodeType.Normal:
                // From the third stage on, a rolled Normal becomes Unknow.
                if (pos.x > Stage2NodeNum)
                {
                    return MapNodeType.Unknow;
                }

                break;
            case MapNodeType.Shop:
                // No random shop in the first three columns or two columns before a boss, next to
                // the fixed shop; with 10-column stages, columns 8 and 18 get Normal and 28 gets
                // Unknow.
                if (pos.x is < 4 || pos.x == Stage1NodeNum - 2 || pos.x == Stage2NodeNum - 2)
                {
                    return MapNodeType.Normal;
                }

                if (pos.x == Stage3NodeNum - 2)
                {
                    return MapNodeType.Unknow;
                }

                break;
            case MapNodeType.Chest:
                if (pos.x < 4)
                {
                    return MapNodeType.Normal;
                }

                break;
            case MapNodeType.Debuff:
                // Debuff is kept off the first three columns and the two columns after the first
                // boss (11 and 12 for 10-column stages), and becomes Unknow on 21 and 22.
                if (pos.x < 4 || (pos.x > Stage1NodeNum && pos.x < Stage1NodeNum + 3))
                {
                    return MapNodeType.Normal;
                }

                if (pos.x > Stage2NodeNum && pos.x < Stage2NodeNum + 3)
                {
                    return MapNodeType.Unknow;
                }

                break;
        }

        return type;
    }


    /// <summary>
    /// A roll of 40 with the default {35,30,5,20,10} passes index 0 (40 &gt; 35, leaving 5) and
    /// stops at index 1 because 5 ≤ 30.
    /// </summary>
    private MapNodeType RandomMapNodeType()
    {
        int typeIndex = CommonFunc.RandomInt(1, 100);
        for (int i = 0; i < TypeRate.Length; i++)
        {
            if (typeIndex <= TypeRate[i])
            {
                return (MapNodeType)i;
            }

            typeIndex -= TypeRate[i];
        }

        // Reached only when the weights add up to less than the roll.
        throw new Exception($"类型随机数为：{typeIndex},随机出错");
    }

    /// <summary>
    /// GetNodeByPos returns a (-1,-1) node for an unknown position, so the first edge from start
    /// creates both its MapNode and its Map entry; later edges are appended once each. End
    /// positions are not added to Nodes here.
    /// </summary>
    private void AddEdgeToMap(Vector2Int start, Vector2Int end)
    {
        var startNode = GetNodeByPos(start);
        if (startNode.Pos.x == -1)
        {
            startNode = new MapNode(start);
            Map.Add(startNode.Pos, new List<Vector2Int> { end });
            Nodes.Add(startNode);
        }
        else
        {
            if (Map.TryGetValue(startNode.Pos, out var list) && !list.Contains(end))
            {
                list.Add(end);
            }
        }
    }

    /// <summary>
    /// Walks from start's column to end's column, moving the row by at most 1 per step and adding
    /// each edge to Map.
    /// </summary>
    private void GenerateFromStartToEnd(MapNode start, MapNode end)
    {
        Vector2Int lastPos = start.Pos;

        //每个骨干中第一个节点的前一个节点  添加进去
        if (start.Pos.x == Stage1NodeNum + 1 || start.Pos.x == Stage2NodeNum + 1)
        {
            // A branch that opens stage 2 or 3 is linked from the previous stage's boss at row 3,
            // which also adds that boss to Nodes.
            AddEdgeToMap(new Vector2Int(start.Pos.x - 1, 3), lastPos);
        }

        for (int j = start.Pos.x + 1; j <= end.Pos.x; j++)
        {
            // Roll in 1..sum of the three weights, mapped below to straight, up (−1) or down (+1).
            int direction = CommonFunc.RandomInt(1, LineSelectWeight + UpSelectWeight + DownSelectWeight);
            // The step into a stage's second column goes straight: with 10-column stages, the
            // steps into columns 12 and 22 keep the row.
            if ((j - 2 == Stage1NodeNum || j - 2 == Stage2NodeNum || j - 2 == Stage3NodeNum))
            {
                direction = 0;
            }
            else if (direction <= LineSelectWeight)
            {
                direction = 0;
            }
            else if (direction <= UpSelectWeight + LineSelectWeight)
            {
                direction = -1;
            }
            else
            {
                direction = 1;
            }

            // Rows stay within 1..YearMaxNum; a stage's last column is forced onto row 3 so every
            // branch reaches the boss.
            int nextY = Mathf.Clamp(lastPos.y + direction, 1, YearMaxNum);
            if (j == Stage1NodeNum || j == Stage2NodeNum || j == Stage3NodeNum)
            {
                nextY = 3;
            }
            Vector2Int nextPos = new Vector2Int(j, nextY);
            // A step that would cross an existing diagonal between the same two columns is
            // re-rolled among −1, 0 and +1 until it no longer crosses.
            while (HasCrossEdge(lastPos, nextPos))
            {
                direction = CommonFunc.RandomInt(-1, 1);
                nextY = Mathf.Clamp(lastPos.y + direction, 1, YearMaxNum);
                nextPos = new Vector2Int(j, nextY);
            }

            AddEdgeToMap(lastPos, nextPos);

            //修改索引
            lastPos = nextPos;
        }
    }

    //判断是否会交叉
    private bool HasCrossEdge(Vector2Int start, Vector2Int end)
    {
        //在同一层 放过
        if (start.y == end.y)
        {
            // A straight step cannot cross a diagonal.
            return false;
        }

        // A move from (x, a) to (x+1, b) crosses an edge (x, b) → (x+1, a); e.g. start (4,2), end
        // (5,3) checks whether (4,3) already links to (5,2).
        bool haveCross = false;
        //寻找起点的左下
        if (Map.TryGetValue(new Vector2Int(end.x - 1, end.y), out var list))
        {
            if (list.Contains(new Vector2Int(start.x + 1, start.y)))
            {
                haveCross = true;
            }
        }

        return haveCross;
    }

    /// <summary>
    /// Linear search; returns a new MapNode(-1, -1) as the not-found marker, which callers detect
    /// through Pos.x == -1.
    /// </summary>
    public MapNode GetNodeByPos(Vector2Int pos)
    {
        foreach (var node in Nodes)
        {
            if (node.Pos == pos)
            {
                return node;
            }
        }

        return new MapNode(-1, -1);
    }


    /// <summary>
    /// Draws one boss per BossData slot from DataManager's pool for that index, drawing again until
    /// its Name differs from every boss already chosen in this pass.
    /// </summary>
    public void AssignBoss()
    {
        BossName = new HashSet<string>();
        for (int i = 0; i < BossData.Count; i++)
        {
            var Pendants = DataManager.instance.GetBoss(i);
            BossData[i] = Pendants[CommonFunc.RandomInt(0, Pendants.Count - 1)];
            while (BossName.Contains(BossData[i].Name))
            {
                BossData[i] = Pendants[CommonFunc.RandomInt(0, Pendants.Count - 1)];
            }

            BossName.Add(BossData[i].Name);
        }
    }


    //3.根据全部都生成过的map类 产生图
    private void ShowMap()
    {
        // Old displays are destroyed first so regenerating or loading does not leave stale nodes.
        foreach (var kv in Dic_NodeDisplay)
        {
            kv.Value.Destroy();
        }

        Dic_NodeDisplay.Clear();
        // Invisible, non-clickable root that links to the first column so lines are drawn toward
        // it.
        var EntryNode = Instantiate(Prefab_Node, Parent_Node);
        EntryNode._renderer.color = new Color(1, 1, 1, 0);
        EntryNode.GetComponent<BoxCollider2D>().enabled = false;
        foreach (var node in Nodes)
        {
            Map_NodeDisplay NodeDisplay = Instantiate(Prefab_Node, Parent_Node);
            // BossPadding.x is added once going into each boss and once leaving it: stage 0 boss
            // +1, stage 1 nodes +2, stage 1 boss +3, stage 2 nodes +4, stage 2 boss +5, in
            // BossPadding.x units.
            float PosX = PosXStart + Padding.x * (node.Pos.x - 1);
            if (node.NodeType == MapNodeType.Boss)
            {
                PosX += BossPadding.x * (2 * (GetStage(node.Pos.x) + 1) - 1);
            }
            else if (node.Pos.x > Stage1NodeNum)
            {
                PosX += BossPadding.x * (2 * GetStage(node.Pos.x));
            }
            Vector3 pos = new Vector3(PosX, PosYStart + Padding.y * (node.Pos.y - 1), 0);
            NodeDisplay.SetData(node.NodeType, pos, node.Pos.x);
            // Only first-column nodes are made interactable here.
            if (node.Pos.x == 1)
            {
                EntryNode.AddNextNode(NodeDisplay);
                NodeDisplay.SetInteract(true, false);
            }

            if (node.NodeType == MapNodeType.Boss)
            {
                BossNode.Add(NodeDisplay);
            }

            Dic_NodeDisplay.Add(node.Pos, NodeDisplay);
        }

        // Links are set in a second pass because a successor's display must already be in
        // Dic_NodeDisplay.
        foreach (var node in Nodes)
        {
            if (Map.TryGetValue(node.Pos, out var toList))
            {
                foreach (var pos in toList)
                {
                    Dic_NodeDisplay[node.Pos].AddNextNode(Dic_NodeDisplay[pos]);
                }
            }
        }


        // Lines are drawn only after every link is set.
        foreach (var kv in Dic_NodeDisplay)
        {
            kv.Value.DrawLine();
        }
    }

    /// <summary>
    /// Boss nodes show the picture of the boss drawn for their stage; every other type indexes
    /// MapNodeSprites by its enum value, so the array order follows MapNodeType.
    /// </summary>
    public Sprite GetSpriteByType(MapNodeType type, int posX)
    {
        if (type == MapNodeType.Boss)
        {
            return ImageManager.instance.GetBossPictureByID(BossData[GetStage(posX)].ID);
        }

        return MapNodeSprites[(int)type];
    }

    public PendantInfo GetBossDataByPos(int pos)
    {
        return BossData[GetStage(pos)];
    }

    /// <summary>
    /// Zero-based stage of a column by running total of NodeNum: with {10,10,10}, column 10 gives
    /// 0, 11 gives 1 and 31 gives -1.
    /// </summary>
    public int GetStage(int pos)
    {
        int posCount = 0;
        for (int i = 0; i < NodeNum.Count; i++)
        {
            posCount += NodeNum[i];
            if (pos <= posCount)
            {
                return i;
            }
        }

        return -1;
    }


    /// <summary>
    /// forSee opens the map only to look at: nodes stay non-interactable, the endless entry step is
    /// skipped and the back button is shown. Either way, land and card input stay blocked until
    /// CloseMap.
    /// </summary>
    public void OpenMap(bool forSee)
    {
        isForSee = forSee;
        //按钮响应最后判断
        MapCanInteract = !forSee;
        if (!forSee)
        {
            TryEnterEndlessMap();
        }
        LandManager.instance.CannotInteract = true;
        CardManager.Instance.CanInteract = false;
        // Money state 2 while the map is open; CloseMap sets it back to 0.
        var moneyState = Events.MoneyStateChange;
        moneyState.index = 2;
        Manager.EventManager.Broadcast(moneyState);
        UpdateView();
        Page.SetActive(true);
        mapAnimator.Play("MapIn");
        Animator_UI.Play("Out");
        SFX_EnterORExit.start();
        Btn_Back.SetActive(isForSee);
    }

    public void BackNowNodePos()
    {
        UpdateScrollView(NowNodePosX);
    }
    public void CloseMapForSee()
    {
        CloseMap(0);
    }
    /// <summary>
    /// Plays the exit animation and restores land, card and bag input; the page is hidden after 0.8
    /// s so the animation can finish. Viewing-only or conclusion closes stop there. Otherwise a new
    /// year starts: yearType 2 marks a boss year, 0 clears the boss and disaster flags, and 1, as
    /// TestDisaster passes, leaves them set.
    /// </summary>
    public void CloseMap(int yearType = 0,bool isLoadForConclusion = false)
    {
        mapAnimator.Play("MapOut");
        SFX_EnterORExit.start();
        Debug.Log("设置背包状态为可以抽卡！");
        BagManager.Instance.IsInOtherUI = false;
        LandManager.instance.CannotInteract = false;
        CardManager.Instance.CanInteract = true;
        var moneyState = Events.MoneyStateChange;
        moneyState.index = 0;
        Manager.EventManager.Broadcast(moneyState);
        DOVirtual.DelayedCall(.8f, () => { Page.SetActive(false); });
        if (isForSee|| isLoadForConclusion)
        {
            DOVirtual.DelayedCall(.3f, () => { Animator_UI.Play("In"); });
            return;
        }
        DOVirtual.DelayedCall(.3f, () => { Animator_UI.Play("In"); });
        GameFlowManager.instance.UpdateYearBegin();
        //一年开始
        var yearBegin = Events.YearBegin;
        yearBegin.IsBoss = yearType == 2;
        yearBegin.BossYear = 0;
        EventManager.Broadcast(yearBegin);
        if (yearType == 0)
        {
            GameFlowManager.instance.isBoss = false;
            GameFlowManager.instance.isDisasterYear = false;
        }
        Debug.Log("[Year]新的一年开始了！");
        Debug.Log("[Round][Map]新的一回合开始了！");
        // Round start comes last, after the year-begin event and flags are in place.
        GameFlowManager.instance.TriggerRoundBegin(true);
    }

    public void UpdateView()
    {
        // The year label never shows a number below 1.
        TMP_Year.text = string.Format(Str_YearCount, Mathf.Max(GameFlowManager.instance.PassedYears, 1));
    }

    public void UpdateScrollView(float x)
    {
        Slider.ScrollActiveNodeToCenter(x);
    }

    /// <summary>
    /// Map input stays off while the shop is up, and the back-to-shop button is shown for both a
    /// new and a returning shop.
    /// </summary>
    [Button]
    public void OpenAllShop(bool isNew = true)
    {
        MapCanInteract = false;
        if (isNew)
        {
            UI_Shop.OpenAllShop();
        }
        else
        {
            UI_Shop.BackShop();
        }
        Btn_BackShop.SetActive(true);
    }


    //问号相关
    void InitUnKnownPossibility()
    {
        // Copies the base weights into the live table; with bases summing to 60, RemainPossibility
        // ends at 40, the pool later growth draws from.
        NowUnknownPossibility = new int[UnknownPossibility.Length];
        for (int i = 0; i < UnknownPossibility.Length; i++)
        {
            NowUnknownPossibility[i] = UnknownPossibility[i];
            RemainPossibility -= UnknownPossibility[i];
        }
    }

    /// <summary>
    /// Editor test: rolls GetUnknownType 15 times and logs counts. It uses and changes the live
    /// weights, so it shifts later real rolls.
    /// </summary>
    [Button]
    public void TestUnknownForHundredTimes()
    {
        var arr = new int[5];
        for (int i = 0; i < 15; i++)
        {
            var type = GetUnknownType();
            if (type != MapNodeType.Event)
            {
                // Types 1 to 4 count in slots 0 to 3; Event goes in slot 4.
                arr[(int)type - 1]++;
            }
            else
            {
                arr[4]++;
            }
        }

        Debug.Log("---------------------");
        for (int i = 0; i < arr.Length - 1; i++)
        {
            Debug.Log(((MapNodeType)(i + 1)).ToString() + "出现了" + arr[i] + "次");
        }

        Debug.Log(MapNodeType.Event.ToString() + "出现了" + arr[4] + "次");
    }

    /// <summary>
    /// Bucket i covers the next NowUnknownPossibility[i] values of a 1..100 roll and yields type
    /// i+1, and a roll past every bucket gives Event. The bucket that hits drops to its base and
    /// the buckets that miss grow while the pool lasts, so outcomes not seen for a while become
    /// likelier.
    /// </summary>
    public MapNodeType GetUnknownType()
    {
        var type = MapNodeType.Unknow;
        var rate = CommonFunc.RandomInt(1, 100);
        Debug.Log("【Map】问号节点随机值:" + rate);
        // With bases {20,10,20,10}, increases of 5 and 40 remaining, a roll of 25 misses bucket 0
        // (it grows to 25, remaining 35, roll 5) and hits bucket 1; bucket 2 then grows to 25 and
        // bucket 3 to 15, leaving 25.
        for (int i = 0; i < NowUnknownPossibility.Length; i++)
        {
            if (type == MapNodeType.Unknow && rate <= NowUnknownPossibility[i])
            {
                type = (MapNodeType)i + 1;
                // Rolling the type of the node just played gives Event instead, and the loop ends
                // before later buckets grow.
                if (type == NowNodeType)
                {
                    type = MapNodeType.Event;
                    break;
                }
                //回复剩余概率
                RemainPossibility += NowUnknownPossibility[i] - UnknownPossibility[i];
                NowUnknownPossibility[i] = UnknownPossibility[i];
                rate -= NowUnknownPossibility[i];
            }
            else
            {
                rate -= NowUnknownPossibility[i];
                //剩余概率的分配
                if (RemainPossibility > UnknownPossibility[i])
                {
                    // A missed bucket takes its full increase only while the pool exceeds its base
                    // weight; otherwise it takes whatever is left.
                    NowUnknownPossibility[i] += UnknownPossibilityIncrease[i];
                    RemainPossibility -= UnknownPossibilityIncrease[i];
                }
                else if (RemainPossibility > 0)
                {
                    NowUnknownPossibility[i] += RemainPossibility;
                    RemainPossibility = 0;
                }
            }
        }

        if (type == MapNodeType.Unknow)
        {
            type = MapNodeType.Event;
        }

        // No shop when the current column is NodeNum[0]/2, NodeNum[0]/2 + 2 or Stage3NodeNum − 2;
        // with 10-column stages that is 5, 7 and 28.
        if (type == MapNodeType.Shop)
        {
            if (NowNodeIndexX == Stage3NodeNum - 2 || NowNodeIndexX == NodeNum[0] / 2 + 2 || NowNodeIndexX == NodeNum[0] / 2)
            {
                type = MapNodeType.Event;
            }
        }

        Debug.Log("【Map】问号节点随机到了:" + type.ToString());
        // Checked last, so an Event from any path above, shop demotion included, falls back to
        // Normal when the stage has no map events.
        if (DataManager.instance.GetMapEventsByStage(GameFlowManager.instance.GameStage).Count <= 0 && type == MapNodeType.Event)
        {
            Debug.Log($"【Map】当前阶段{GameFlowManager.instance.GameStage}事件池为空，调整为普通节点");
            type = MapNodeType.Normal;
        }

        return type;
    }

    /// <summary>
    /// Draws a random event for the current stage after dropping those whose conditions are unmet:
    /// SculpturePlus needs card Event-3 in the deck, TransferBlood needs Blood-17, and Crystal is
    /// dropped when an owned pendant's ID is found in the listed string.
    /// </summary>
    [Button]
    public void OpenEventPage()
    {
        MapCanInteract = false;
        var events = DataManager.instance.GetMapEventsByStage(GameFlowManager.instance.GameStage);
        if (!EffectHandle.GetCardInfoByRange("Deck").Any(card => card.ID == "Event-3"))
        {
            events.RemoveAll(e => e.ID == "SculpturePlus");
        }
        if (PendantManager.instance.allPendant.Any(p => "P-StrongGrow-1|P-Animals-4|P-Blood-15".Contains(p.ID)))
        {
            events.RemoveAll(e => e.ID == "Crystal");
        }
        
        if (!EffectHandle.GetCardInfoByRange("Deck").Any(card => card.ID == "Blood-17"))
        {
            events.RemoveAll(e => e.ID == "TransferBlood");
        }
        
        var evt = events[CommonFunc.RandomInt(0, events.Count - 1)];
        Debug.Log("【事件】打开事件 " + evt.Name);
        UpdateEventPage(evt);
    }

    //多阶段
    public void EventTurn(int index,bool needUpdatePic = false,string suffix = "")
    {
        // Looks up NowEventID + "-" + index + suffix; UpdateEventPage then sets NowEventID to that
        // id, so a second turn builds on it (event A with index 1 gives A-1, then index 2 gives
        // A-1-2). An unknown id leaves the page as it was.
        var evt = DataManager.instance.GetMapEventByID(NowEventID + "-" + index+suffix, false);
        Debug.Log("【事件】打开事件 " + evt?.Name);
        if (evt != null)
        {
            UpdateEventPage(evt, needUpdatePic, true);
        }
    }
    
    /// <summary>
    /// Same as above, but jumps to any event id.
    /// </summary>
    public void EventTurn(string id,bool needUpdatePic = false)
    {
        var evt = DataManager.instance.GetMapEventByID(id, false);
        Debug.Log("【事件】打开事件 " + evt?.Name);
        if (evt != null)
        {
            UpdateEventPage(evt, needUpdatePic, true);
        }
    }

    public void EventCameraRenderOnce()
    {
        EventCamera.RenderOnce();
    }

    /// <summary>
    /// Fills in and lowers the event screen. The Box event is never marked Used so it can appear
    /// again, and every id shown is stored once in UsedEventID for Load.
    /// </summary>
    public void UpdateEventPage(Class_MapEvent evt, bool needUpdatePic = true, bool needSetUse = true)
    {
        Debug.Log("【事件】事件屏幕下来");
        NowEventID = evt.ID;
        if (evt.ID != "Box" && needSetUse)
        {
            evt.Used = true;
        }

        if (!UsedEventID.Contains(evt.ID))
        {
            UsedEventID.Add(evt.ID);
        }

        TMP_EventTitle.text = evt.Name;
        TMP_EventContent.text = evt.Content;
        if (needUpdatePic)
        {
            Image_EventPic.sprite = ImageManager.instance.GetMapEventPictureByName(evt.ID);
        }

        EventPage.SetActive(true);
        EventScreen.SetActive(true);
        SFX_EventPageMove.start();
        // Killing the running tween first keeps an up/down or close animation from fighting this
        // one.
        if (seq != null && seq.IsActive())
        {
            seq.Kill();
        }

        seq = DOTween.Sequence();
        seq.Append(EventScreen.transform.DOLocalMoveY(-78, EventScreenTime).SetEase(Ease.OutBack));
        seq.Join(EventPage.transform.DOLocalMoveY(-0.1471112f, EventScreenTime).SetEase(Ease.OutBack));
        isDown = true;

        // Choice slots are filled in reverse: with 2 choices and 4 slots, slots 3 and 2 are
        // hidden, slot 1 gets choice 0 and slot 0 gets choice 1; the second SetData argument is
        // the choice's own index.
        for (int i = Choices.Count - 1; i >= 0; i--)
        {
            if (i < evt.Choices.Count)
            {
                Choices[i].gameObject.SetActive(true);
                Choices[i].SetData(evt.Choices[evt.Choices.Count - i - 1], evt.Choices.Count - i - 1);
            }
            else
            {
                Choices[i].gameObject.SetActive(false);
            }
        }

        // Rendered once after text, picture and choices are all set, so the camera's image shows
        // the new content.
        EventCameraRenderOnce();
    }

    /// <summary>
    /// Raises the screen out of view; only when the tween ends does it hide the page, run the
    /// endless entry step and give map input back, unless a bingo/scratch overlay or the box
    /// display is still showing.
    /// </summary>
    public void CloseEventPage()
    {
        Debug.Log("【事件】事件屏幕回去");
        isEventClosing = true;
        if (seq != null && seq.IsActive())
        {
            seq.Kill();
        }

        seq = DOTween.Sequence();
        SFX_EventPageMove.start();
        seq.Append(EventScreen.transform.DOLocalMoveY(2200, EventScreenTime).SetEase(Ease.OutBack));
        seq.Join(EventPage.transform.DOLocalMoveY(10.390f, EventScreenTime).SetEase(Ease.OutBack));
        seq.OnComplete(() =>
        {
            instance.TryEnterEndlessMap();
            EventPage.SetActive(false);
            EventScreen.SetActive(false);
            isEventClosing = false;
            if (!BingoAndScratchHandler.BlackBG.activeInHierarchy && !display_Box.gameObject.activeInHierarchy)
            {
                MapCanInteract = true;
            }
        });
    }

    /// <summary>
    /// Toggles the event screen between lowered (-78) and tucked up (1446), turning the arrow to
    /// match; ignored while CloseEventPage's tween runs.
    /// </summary>
    [Button]
    public void EventUpOrDown()
    {
        if (isEventClosing)
            return;
        if (seq != null && seq.IsActive())
        {
            seq.Kill();
        }

        seq = DOTween.Sequence();
        //目前屏幕在放下阶段
        if (isDown == true)
        {
            Debug.Log("【事件】事件屏幕收起");
            SFX_EventPageMove.start();
            seq.Append(EventScreen.transform.DOLocalMoveY(1446, EventScreenTime).SetEase(Ease.OutBack));
            seq.Join(EventPage.transform.DOLocalMoveY(10.2f, EventScreenTime).SetEase(Ease.OutBack));
            seq.Join(EventScreenArrow.DOLocalRotate(new Vector3(0, 0, 180), EventScreenTime));

            isDown = false;
            return;
        }

        Debug.Log("【事件】事件屏幕放下");
        SFX_EventPageMove.start();
        seq.Append(EventScreen.transform.DOLocalMoveY(-78, EventScreenTime).SetEase(Ease.OutBack));
        seq.Join(EventPage.transform.DOLocalMoveY(-0.1471112f, EventScreenTime).SetEase(Ease.OutBack));
        seq.Join(EventScreenArrow.DOLocalRotate(new Vector3(0, 0, 0), EventScreenTime));
        isDown = true;
    }

    [Button]
    public void DeleteOriginCard()
    {
        GO_DeleteOriginCard.SetActive(true);
    }


    public void SpinWheel(string id)
    {
        Spin.HandleSpin(id);
    }

    /// <summary>
    /// Picks a random disaster, flags it HaveGain and hands it to GameFlowManager.
    /// </summary>
    [Button]
    public void RandomDisaster()
    {
        var disaster = DataManager.instance.GetDisaster();
        int DisasterIndex = CommonFunc.RandomInt(0, disaster.Count - 1);
        Debug.Log("[进入灾年]DisasterIndex " + DisasterIndex);
        disaster[DisasterIndex].HaveGain = true;
        GameFlowManager.instance.SetDisaster(disaster[DisasterIndex]);
    }

    /// <summary>
    /// Editor test: forces disaster-year flags and closes the map with yearType 1, which keeps
    /// those flags.
    /// </summary>
    [Button("灾年测试")]
    public void TestDisaster()
    {
        GameFlowManager.instance.hasDisaster = true;
        GameFlowManager.instance.isBoss = false;
        GameFlowManager.instance.isDisasterYear = true;
        GameFlowManager.instance.BossYear = 0;
        CloseMap(1);
    }

    /// <summary>
    /// Normal runs use the boss drawn for the current GameStage; endless mode uses NextBossData
    /// instead.
    /// </summary>
    public void OpenBoss()
    {
        if (!GameFlowManager.instance.isEndlessMode)
        {
            GameFlowManager.instance.SetDisaster(BossData[GameFlowManager.instance.GameStage]);
        }
        else
        {
            GameFlowManager.instance.SetDisaster(NextBossData);
        }
    }

    /// <summary>
    /// index is cast straight to BoxType.
    /// </summary>
    public void OpenBox(int index)
    {
        display_Box.gameObject.SetActive(true);
        display_Box.SetBoxData((BoxType)index);
    }

    /// <summary>
    /// Shows the Box event through the usual page; UpdateEventPage leaves it unused so it can be
    /// shown again.
    /// </summary>
    public void BoxEventPage()
    {
        MapCanInteract = false;
        Class_MapEvent evt = DataManager.instance.GetMapEventByID("Box", false);
        UpdateEventPage(evt);
    }

    /// <summary>
    /// An Unknow record at the end is a placeholder for a question-mark node: the next call fills
    /// in the revealed type and flags it IsUnknow instead of adding a record.
    /// </summary>
    public void AddNewNodeRecord(MapNodeType type)
    {
        if (NodeRecords.Count != 0 && NodeRecords[^1].Type == MapNodeType.Unknow)
        {
            NodeRecords[^1].Type = type;
            NodeRecords[^1].IsUnknow = true;
            return;
        }
        
        NodeRecord record = new NodeRecord();
        record.Init(type, false);
        NodeRecords.Add(record);
    }

    /// <summary>
    /// Appends to the latest node's record; does nothing before the first record exists.
    /// </summary>
    public void AddNewNodeLog(string log)
    {
        if (NodeRecords.Count == 0)
        {
            return;
        }
        NodeRecords[^1].AppendLog(log);
    }
    /// <summary>
    /// Flat text log; each entry is prefixed with the current column and node type.
    /// </summary>
    public void AppendNodeLog(string log)
    {
        GameNodeLog += $"[{NowNodeIndexX}，{NowNodeType}]" + log+"\n";
    }
    /// <summary>
    /// Writes map state under three keys into an ES3 file that must already exist, otherwise it
    /// only logs an error. Each node's interact and passed flags are read from Dic_NodeDisplay, so
    /// ShowMap must have built a display for every node.
    /// </summary>
    public void Save(Manager.GameSave evt)
    {
        if (!ES3.FileExists(evt.path))
        {
            Debug.LogError($"[MapManager][Save] 文件不存在：{evt.path}");
            return;
        }
        
        Class_MapManagerSave save = new Class_MapManagerSave();
        //特殊处理，一定要重新创建，不然序列化不了
        save.NowEndlessTypeRate = new int[5];
        save.BossData = BossData;
        save.Map = Map;
        save.NextBossData = NextBossData;
        save.Nodes = Nodes;
        save.EventID = NowEventID;
        save.MapNodesActive = new Dictionary<Vector2Int, (bool, bool)>();
        save.ContentPos = Content.localPosition;
        save.UsedEventID = UsedEventID;
        save.NowNodeIndexX = NowNodeIndexX;
        save.NowNodePosX = NowNodePosX;
        save.NowNodeType = NowNodeType;
        // NowTypeRate is copied into the new 5-slot array, so it may hold at most five values.
        EndlessModeHandler.NowTypeRate.CopyTo(save.NowEndlessTypeRate,0);
        foreach (var kv in Nodes)
        {
            save.MapNodesActive.Add(kv.Pos,(Dic_NodeDisplay[kv.Pos].CanInteract,Dic_NodeDisplay[kv.Pos].isPassed));
        }

        ES3.Save("MapManager", save,evt.path);
        ES3.Save("GameNodeLog", GameNodeLog, evt.path);
        ES3.Save("NodeRecords", NodeRecords, evt.path);
        Debug.Log("[Save] 地图存档完成！");
    }

    /// <summary>
    /// Restores the saved fields and marks saved event ids used again, Box excepted; the ES3 file
    /// must exist or only an error is logged.
    /// </summary>
    public void Load(Manager.GameLoad evt)
    {
        if (!ES3.FileExists(evt.path))
        {
            Debug.LogError($"[MapManager][Load] 文件不存在：{evt.path}");
            return;
        }
        
        Class_MapManagerSave save = ES3.Load<Class_MapManagerSave>("MapManager", evt.path);
        GameNodeLog = ES3.Load<string>("GameNodeLog", evt.path);
        NodeRecords = ES3.Load<List<NodeRecord>>("NodeRecords", evt.path);
        BossData = save.BossData;
        Map = save.Map;
        Nodes = save.Nodes;
        NowEventID = save.EventID;
        Content.localPosition = save.ContentPos;
        UsedEventID = save.UsedEventID;
        NextBossData = save.NextBossData;
        NowNodeIndexX = save.NowNodeIndexX;
        NowNodePosX = save.NowNodePosX;
        NowNodeType = save.NowNodeType;
        save.NowEndlessTypeRate.CopyTo(EndlessModeHandler.NowTypeRate,0);
        foreach (var id in UsedEventID)
        {
            Debug.Log("[Load] 已使用事件ID：" + id);
            if (id != "Box")
            {
                Class_MapEvent mapEvent = DataManager.instance.GetMapEventByID(id, false);
                if (mapEvent != null)
                {
                    mapEvent.Used = true;
                }
            }
        }
        // Displays are rebuilt from the loaded Nodes and Map before the loop below, which needs
        // them to restore each node's interact and passed flags.
        ShowMap();


        foreach (var kv in Nodes)
        {
            Dic_NodeDisplay[kv.Pos].SetInteract(save.MapNodesActive[kv.Pos].Item1, save.MapNodesActive[kv.Pos].Item2);
        }

        // In endless mode the endless layout is set up and the current node goes through
        // HandleClick again: boss nodes with id Boss and NextBossData, others with RightMiddle.
        if (GameFlowManager.instance.isEndlessMode)
        {
            HandleMapEndlessMode();
            if (NowNodeType == MapNodeType.Boss)
            {
                EndlessModeHandler.HandleClick(NowNodeType, "Boss",false,NextBossData);
            }
            else
            {
                EndlessModeHandler.HandleClick(NowNodeType, "RightMiddle",false);
            }
        }

        UpdateView();
        Debug.Log("[Load] 地图数据读取完成！");
    }

    /// <summary>
    /// Switches to endless music, locks the slider, swaps the endless-only objects and sets
    /// hasClickNode so the next TryEnterEndlessMap runs.
    /// </summary>
    public void HandleMapEndlessMode()
    {
        GameManager.instance.ChangeBGM(BGM_Endless);
        hasClickNode = true;
        Slider.enabled = false;
        foreach (var go in GO_EndlessNeedDisactive)
        {
            go.SetActive(false);
        }
        foreach (var go in GO_EndlessNeedActive)
        {
            go.SetActive(true);
        }
        EndlessModeHandler.Init();
    }

    /// <summary>
    /// Each endless node click re-arms TryEnterEndlessMap.
    /// </summary>
    public void OnEndlessNodeClick(MapNodeType type, string ID)
    {
        EndlessModeHandler.HandleClick(type, ID);
        hasClickNode = true;
    }

    /// <summary>
    /// Runs the endless entry step at most once per node click and only in endless mode; OpenMap
    /// and the event close callback both call it.
    /// </summary>
    public void TryEnterEndlessMap()
    {
        if (!hasClickNode || !GameFlowManager.instance.isEndlessMode)
        {
            return;
        }
        hasClickNode = false;
        EndlessModeHandler.HandleEnterMap();
    }
}
