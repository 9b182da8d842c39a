/*
 * Drives one clickable node on the map. SetData places and styles the node (a boss node gets its
 * own scale, materials, collider and detail popup), AddNextNode links nodes both ways, and
 * DrawLine draws a dashed line to each next node. Hover and click go through the shared
 * MapManager.instance.MapCanInteract flag and each node's CanInteract. A click marks the node
 * passed, locks its siblings through its parents, unlocks its next nodes and runs
 * MapNodeClickHandler. That handler saves, updates MapManager and opens the page that matches the
 * node type.
 */
using System.Collections.Generic;
using DG.Tweening;
using FMODUnity;
using Manager;
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.Localization.Settings;

public class Map_NodeDisplay : MonoBehaviour
{
    Vector3 Pos;
    public int CoordinateX;
    public SpriteRenderer _renderer;

    [Tooltip("随机偏移")]
    public float RandomOffset = 0.1f;

    public Material LineMat;
    /// <summary>
    /// One line per entry of NextNodes, added in the same order, so lines[i] always goes to
    /// NextNodes[i].
    /// </summary>
    private List<HandDrawnDashedLine> lines = new List<HandDrawnDashedLine>();
    public bool CanInteract;
    public MapNodeType NodeType;

    //缩放大小
    public float Multiplier = 1.15f;
    public float BossMultiplier = 1.15f;
    public float ActiveMutlplier = 1.05f;

    public Vector3 Scale_Boss;
    public Vector3 Scale_Other;
    public List<Map_NodeDisplay> NextNodes;
    public List<Map_NodeDisplay> ParentNodes;
    private Vector3 _lastPos;
    private Material _originMat;

    public Material ActiveMat;
    public Material ChosenMat;

    public Material BossNormalMat;
    public Material BossActiveMat;
    public Material BossChosenMat;

    public GameObject PassedSignal;
    public bool isPassed;

    [Header("Boss详情")]
    public Disp_BossDetail Prefab_BossDetail;
    private Disp_BossDetail _bossDetail;

    /// <summary>
    /// Decides boss placement, scale, materials and line offsets everywhere below.
    /// </summary>
    private bool isBoss => NodeType == MapNodeType.Boss;

    [Header("音效")]
    public StudioEventEmitter SFX_Click;
    public StudioEventEmitter SFX_Enter;

    #region 鼠标滑入滑出

    [Tooltip("鼠标进入时动画时间")]
    public float Duration_Enter = 0.2f;
    [Tooltip("鼠标离开时动画时间")]
    public float Duration_Exit = 0.1f;

    #endregion

    #region 大小变化

    [Header("大小变化")]
    public Transform target;

    public Animator Animator;

    private Vector3 originScale;

    private Vector3 goalScale;

    private Tweener HoverTweener;

    #endregion

    void Awake()
    {
    }

    private void Update()
    {
    }

    public void Destroy()
    {
        Destroy(gameObject);
    }

    /// <summary>
    /// ParentNodes is replaced here, so both nodes must get SetData before AddNextNode links them,
    /// or the parent entry is lost. NextNodes is not reset.
    /// </summary>
    public void SetData(MapNodeType type, Vector3 pos, int CoordinateX)
    {
        this.CoordinateX = CoordinateX;
        ParentNodes = new List<Map_NodeDisplay>();
        NodeType = type;

        // Each axis gets a value in [-RandomOffset, RandomOffset], so with 0.1 a node at (3, 2)
        // ends up somewhere in x 2.9–3.1 and y 1.9–2.1.
        Vector3 randomOffset = new Vector3(Random.Range(-RandomOffset, RandomOffset), Random.Range(-RandomOffset, RandomOffset), 0);
        if (isBoss)
        {
            // A boss node keeps only pos.x and sits at local y 0, with no random offset.
            transform.localPosition = new Vector3(pos.x, 0, 0);
        }
        else
        {
            transform.localPosition = pos + randomOffset;
        }

        // Stores the position before the offset is applied; SetInteract checks its x.
        Pos = pos;

        _renderer.sprite = MapManager.instance.GetSpriteByType(type, CoordinateX);
        if (isBoss)
        {
            target.localScale = Scale_Boss;
 
            // This replaces the inspector value for boss nodes before goalScale is computed below.
            Multiplier = 1.1f;
            //Boss节点
            gameObject.name = "Boss";
            _renderer.material = BossNormalMat;
            _renderer.color = new Color(1, 1, 1, 1);

            //修改碰撞盒
            GetComponent<BoxCollider2D>().size = new Vector2(5.9f, 12.94f);

            //生成Boss详情
            _bossDetail = Instantiate(Prefab_BossDetail, transform);
            _bossDetail.transform.localPosition = new Vector3(-1.16f, 3.05f, 0f);
            PendantInfo info = MapManager.instance.GetBossDataByPos(CoordinateX);
            _bossDetail.SetData(info);
            _bossDetail.Disappear();
        }
        else
        {
            //基础节点
            gameObject.name = CoordinateX.ToString() + " " + type.ToString();
            target.localScale = Scale_Other;
            _renderer.color = new Color(1, 1, 1, 0.7f);
        }

        // Both values are taken after the boss or non-boss scale is set. Example: Scale_Other
        // (1,1,1) with Multiplier 1.15 gives a hover goalScale of (1.15,1.15,1.15).
        _lastPos = transform.position;

        originScale = target.localScale;
        goalScale = originScale * Multiplier;
        // For a boss this captures BossNormalMat, so SetInteract(false) returns a boss to its boss
        // material.
        _originMat = _renderer.material;
    }

    public void AddNextNode(Map_NodeDisplay next)
    {
        // Keeps the link in both directions. Clicking later uses ParentNodes to reach siblings and
        // NextNodes to reach successors.
        NextNodes.Add(next);
        next.ParentNodes.Add(this);
    }

    public void DrawLine()
    {
        foreach (Map_NodeDisplay node in NextNodes)
        {
            // Each line gets its own child object at the node's origin, so the line moves with the
            // node.
            GameObject lineObj = new GameObject();
            lineObj.transform.SetParent(transform);
            lineObj.transform.localPosition = Vector3.zero;
            lineObj.transform.localScale = Vector3.one;

            LineRenderer lineRenderer = lineObj.AddComponent<LineRenderer>();
            lineRenderer.startWidth = 0.05f;
            lineRenderer.endWidth = 0.05f;
            lineRenderer.sortingLayerName = "InternUI";
            lineRenderer.sortingOrder = 38;
            lineRenderer.useWorldSpace = false;
            lineRenderer.material = LineMat;
            HandDrawnDashedLine line = lineObj.AddComponent<HandDrawnDashedLine>();
            line.lineRenderer = lineRenderer;
            // The target is converted into this node's local space because the renderer draws with
            // useWorldSpace off.
            Vector3 LocalNodePos = transform.InverseTransformPoint(node.transform.position);

            // The endpoints are pulled in from both centres so the dashes start and stop at the
            // sprite edges. Boss sprites are larger, so they get larger offsets.
            if (isBoss)
            {
                //defalt 3,0,-3 | x: -0.55
                line.DrawDashedLine(new Vector3(3, 0, -3), new Vector3(LocalNodePos.x - 0.55f, LocalNodePos.y, -3));
            }
            else if (node.isBoss)
            {
                line.DrawDashedLine(new Vector3(1.08f, 0, -3), new Vector3(LocalNodePos.x - 6f, LocalNodePos.y, -3));
            }
            else
            {
                //defalt 1.1,0,-3 | x: -1.05
                line.DrawDashedLine(new Vector3(1.1f, 0, -3), new Vector3(LocalNodePos.x - 1.05f, LocalNodePos.y, -3));
            }

            lines.Add(line);
        }
    }

    [Button]
    public void TestRedraw()
    {
        // Clearing offsetsInitialized makes each line build its offsets again before it redraws
        // between the two nodes' world positions.
        for (int i = 0; i < lines.Count; i++)
        {
            lines[i].offsetsInitialized = false;
            lines[i].DrawDashedLine(new Vector3(transform.position.x + 0.3f, transform.position.y, 0f), new Vector3(NextNodes[i].transform.position.x - 0.1f, NextNodes[i].transform.position.y, 0f));
        }
    }

    private void UpdateLinePos()
    {
        // Redraws only when the node has moved since the last call. The boss offsets (1.7 start,
        // 1.3 end) are larger than those of normal nodes (0.3, 0.1).
        if (transform.position != _lastPos)
        {
            for (int i = 0; i < lines.Count; i++)
            {
                //如果是boss节点
                lines[i].DrawDashedLine(new Vector3(transform.position.x + (NodeType == MapNodeType.Boss ? 1.7f : 0.3f), transform.position.y, -3), new Vector3(NextNodes[i].transform.position.x - (NextNodes[i].NodeType == MapNodeType.Boss ? 1.3f : 0.1f), NextNodes[i].transform.position.y, -3));
            }
        }

        _lastPos = transform.position;
    }

    /// <summary>
    /// Passes the same state to every next node. The clicked node uses it to unlock its successors,
    /// and each parent uses it to lock all of its children.
    /// </summary>
    public void SetNextNodesCanInteract(bool canInteract)
    {
        //显示后续的状态会被修改
        Debug.Log($"[MapNode] {gameObject.name}的后继节点有{NextNodes.Count}个");
        foreach (Map_NodeDisplay node in NextNodes)
        {
            Debug.Log($"[MapNode] 受到{gameObject.name}的影响，{node.gameObject.name}交互状态设置为{canInteract}");
            node.SetInteract(canInteract);
        }
        Debug.Log($"[MapNode] {gameObject.name}设置完毕-------");
    }

    [Button]
    public void Test()
    {
        SetInteract(false, true);
    }

    public void SetInteract(bool canInteract,bool passed = false)
    {
        CanInteract = canInteract;
        if (canInteract)
        {
            _renderer.color = new Color(1, 1, 1, 1);
            target.localScale = originScale * ActiveMutlplier;
            _renderer.material = isBoss ? BossActiveMat : ActiveMat;
            // Nodes whose unjittered x is 1 do not move the scroll view. Any other node asks
            // MapManager to scroll to its local x.
            if (Pos.x != 1)
            {
                MapManager.instance.UpdateScrollView(transform.localPosition.x);
            }
        }
        else
        {
            _renderer.color = new Color(1, 1, 1, 0.7f);
            target.localScale = originScale;
            _renderer.material = _originMat;
        }

        // The passed state is applied after the normal or locked look and overrides its colour and
        // scale. It also stops any hover tween and plays the Down animation.
        if (passed)
        {
            _renderer.color = new Color(1, 1, 1, 1f);
            target.localScale = originScale;
            PassedSignal.SetActive(true);
            if (HoverTweener != null)
            {
                if (HoverTweener.IsActive())
                    HoverTweener.Kill();
            }
            isPassed = true;
            Animator.Play("Down", 0, 0f);

        }
    }

    [Button]
    public void ShowUp()
    {
        // A 0.2 s pop: grows to 1.2 times the base scale, holds, then returns to the base scale.
        Sequence seq = DOTween.Sequence();
        seq.Append(target.DOScale(originScale * 1.2f, 0.05f).SetEase(Ease.OutSine));
        seq.AppendInterval(0.1f);
        seq.Append(target.DOScale(originScale, 0.05f).SetEase(Ease.OutSine));
    }

    public void OnMouseEnter()
    {
        // The boss detail appears only within 6.8 world units of x 0 and does not depend on the
        // interact checks below. For example, it shows at x = 5 but not at x = -7.
        if (NodeType == MapNodeType.Boss && Mathf.Abs(transform.position.x) < 6.8f)
        {
            _bossDetail.Appear();
        }

        // Hover feedback needs all three: this node is unlocked, the map as a whole accepts input,
        // and the node is not yet passed.
        if (!CanInteract)
            return;

        if (!MapManager.instance.MapCanInteract)
            return;
        if (isPassed)
            return;

        SFX_Enter.Play();
        ImageManager.instance.SetCursor(CursorType.Click);
        Animator.Play("Enter", 0, 0f);

        // The running scale tween is killed first so the new tween does not fight it on the same
        // transform.
        if (HoverTweener != null)
        {
            if (HoverTweener.IsActive())
                HoverTweener.Kill();
        }
        HoverTweener = target.DOScale(goalScale, Duration_Enter).SetEase(Ease.OutSine);

        if (NodeType != MapNodeType.Boss)
        {
            _renderer.material = ChosenMat;
        }
        else
        {
            _renderer.material = BossChosenMat;
        }
    }

    public void OnMouseExit()
    {
        // The boss detail always hides on exit, and the cursor resets before the interact checks,
        // so both are restored even on locked nodes.
        if (NodeType == MapNodeType.Boss)
        {
            _bossDetail.Disappear();
        }

        ImageManager.instance.SetCursor(CursorType.Normal);
        if (!CanInteract)
            return;

        if (!MapManager.instance.MapCanInteract)
            return;

        if (HoverTweener != null)
        {
            if (HoverTweener.IsActive())
                HoverTweener.Kill();
        }

        Animator.Play("Exit", 0, 0f);
        HoverTweener = target.DOScale(originScale, Duration_Exit).SetEase(Ease.OutSine);
        if (NodeType != MapNodeType.Boss)
        {
            _renderer.material = ActiveMat;
        }
        else
        {
            _renderer.material = BossActiveMat;
        }
    }

    public void OnMouseDown()
    {
        if (!CanInteract)
            return;

        if (!MapManager.instance.MapCanInteract)
            return;

        if (HoverTweener != null)
        {
            if (HoverTweener.IsActive())
                HoverTweener.Kill();
        }

        SFX_Click.Play();
        CanInteract = false;
        ImageManager.instance.SetCursor(CursorType.Normal);
        PassedSignal.SetActive(true);
        isPassed = true;
        Animator.Play("Down", 0, 0f);
        // Each parent locks all of its children, which includes this node and its siblings. Only
        // one branch can then be chosen from that step.
        if (ParentNodes.Count > 0)
        {
            foreach (Map_NodeDisplay node in ParentNodes)
            {
                node.SetNextNodesCanInteract(false);
            }
        }
        _renderer.color = new Color(1, 1, 1, 1);

        target.localScale = originScale;
        // The whole map is locked until something else sets MapCanInteract back to true. Then the
        // successors are unlocked for the next choice.
        MapManager.instance.MapCanInteract = false;
        SetNextNodesCanInteract(true);
        MapNodeClickHandler(NodeType);
    }

    public void MapNodeClickHandler(MapNodeType nodetype)
    {
        target.localScale = originScale;
        SetNextNodesCanInteract(true);
        // Stores the chosen node's column, local x and type on MapManager before the type-specific
        // branch runs.
        MapManager.instance.NowNodeIndexX = CoordinateX;

        MapManager.instance.NowNodePosX = transform.localPosition.x;

        MapManager.instance.NowNodeType = nodetype;
        MapManager.instance.Btn_BackShop.SetActive(false);

        switch (nodetype)
        {
            case MapNodeType.Normal:
                Save(nodetype);
                MapManager.instance.CloseMap(0, false);
                break;
            // An unknown node is logged as unknown first. MapManager then chooses a concrete type,
            // which is handled by calling this method again with that type.
            case MapNodeType.Unknow:
                MapManager.instance.AddNewNodeRecord(nodetype);

                MapNodeType type = MapManager.instance.GetUnknownType();
                MapManager.instance.NowNodeType = type;
                MapNodeClickHandler(type);
                break;
            case MapNodeType.Chest:


                MapManager.instance.BoxEventPage();
                Save(nodetype);
                GameFlowManager.instance.AddPassedYear(1);
                break;
            case MapNodeType.Shop:
                Save(nodetype);
                GameFlowManager.instance.AddPassedYear(1);
                MapManager.instance.OpenAllShop(true);
                break;
            case MapNodeType.Debuff:
                //灾难事件ID生成
                MapManager.instance.RandomDisaster();
                Save(nodetype);
                // The disaster ID is set by RandomDisaster above, so the log line needs that call
                // to run first.
                MapManager.instance.AddNewNodeLog(GameFlowManager.instance.Disaster.ID);
                MapManager.instance.CloseMap(1, false);
                break;
            case MapNodeType.Boss:
                Save(nodetype);
                MapManager.instance.OpenBoss();
                MapManager.instance.AddNewNodeLog(GameFlowManager.instance.Disaster.ID);
                MapManager.instance.CloseMap(2, false);
                break;
            case MapNodeType.Event:
                MapManager.instance.OpenEventPage();
                Save(nodetype);
                MapManager.instance.AddNewNodeLog(MapManager.instance.NowEventID);
                GameFlowManager.instance.AddPassedYear(1);
                break;
        }
        // Runs after every branch, including the recursive call for unknown nodes.
        MapManager.instance.AppendNodeLog($"当前血量为{GameFlowManager.instance.Health}/{GameFlowManager.instance.HealthLimit}");
    }

    /// <summary>
    /// Backs up the archive and records the node. It then clears land buffs before the save event
    /// is broadcast, so listeners save the land without them. The node type, flag, character and
    /// play time are written to the same archive path, and the buffs are restored only after that.
    /// </summary>
    void Save(MapNodeType type)
    {
        SaveManager._instance.BackupArchive();
        MapManager.instance.AddNewNodeRecord(type);
        LandManager.instance.ClearLandBuffs();
        GameSave gameSave = Events.GameSave;
        gameSave.path = SaveManager._instance.ArchiveSavePath;
        EventManager.Broadcast(gameSave);
        //当前结点类型
        ES3.Save<MapNodeType>($"LastNodeType", type, gameSave.path);
        ES3.Save<bool>($"IsConclusion", false, gameSave.path);
        //选择的角色
        ES3.Save<int>($"CharacterIndex", DataManager.instance.NowCharacter, gameSave.path);
        ES3.Save<float>($"ThisGameTime", GameManager.instance.PassedTime, gameSave.path);

        LandManager.instance.RestoreLandBuffs();
    }
}
