/*
 * Represents one tile of the land grid. A tile holds an optional Drag_LandItem, its grid
 * coordinate and the buffs applied to it. It moves from inactive to waiting-for-expand to active,
 * and clicking a waiting tile activates it and tells LandManager to end expansion. SetCoordinate
 * must run first: it caches the SpriteRenderer, places the tile and subscribes to RoundBegin,
 * which OnDestroy removes. Hover lifts and scales the tile with DOTween tweens, and season changes
 * cross-fade sprites through the DownLand layer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common;
using DG.Tweening;
using Manager;
using FMODUnity;
using MoreMountains.Feedbacks;
using UnityEngine;
using Random = UnityEngine.Random;


public class Land : MonoBehaviour
{
    public Drag_LandItem thisItem;
    public Vector2Int Coordinate;
    public List<BuffInfo> BuffInfos = new List<BuffInfo>();
    public bool IsActive;
    public bool IsWaitForExpand;
    public BoxCollider2D Collider;
    public SpriteRenderer UnactiveSprite;
    public SpriteRenderer LandDownSprite;
    public SpriteRenderer LandExpandSprite;
    public Sprite LandExpandSprite_Blank;
    public Sprite LandExpandSprite_Normal;
    public SpriteRenderer LandSprite;
    public MMPositionShaker Shaker;
    private Tweener tweener_Suspend;
    private Tweener tweener_Scale;
    
    [Header("Disp")]
    private SpriteRenderer ThisLand;
    public SpriteRenderer DownLand;
    public Sprite[] SeasonSprites;

    private void OnDestroy()
    {
        EventManager.RemoveListener<RoundBegin>(SeasonChange);
    }

    public bool IsEmpty => thisItem == null;

    public void ChangeColiider(bool active)
    {
        // Inactive tiles ignore the call. The item's collider is toggled together with the tile's.
        if (!IsActive) return;
        Collider.enabled = active;
        if (thisItem != null)
        {
            thisItem.Collider.enabled = active;
        }
    }
    
    /// <summary>
    /// 生成地块时 设置坐标
    /// </summary>
    public void SetCoordinate(Vector2Int co)
    {
        // For coordinate (1,2), the name is "Land10_(1,2)" and the local position is (0,1,0).
        // Column y maps to x, and row x maps downward on y.
        name = $"Land{co.x * 7 + co.y + 1}_({co.x},{co.y})";
        ThisLand = GetComponent<SpriteRenderer>();
        Coordinate = co;
        transform.localPosition = new Vector3(co.y - 2, -co.x + 2, 0);
        // For x = 1 the order is 5 and DownLand gets 4, so rows with larger x draw above earlier
        // ones.
        ThisLand.sortingOrder = Mathf.Abs(co.x * 2 + 3);
        DownLand.sortingOrder = ThisLand.sortingOrder - 1;
        UnactiveSprite.enabled = false;
        EventManager.AddListener<RoundBegin>(SeasonChange);
    }
    
    public void Active() 
    {
        RuntimeManager.PlayOneShot("event:/Land/ExpandLand_InactiveLand_Click");
        UnactiveSprite.enabled = false;
        LandDownSprite.enabled = true;
        LandSprite.enabled = true;
        IsActive = true;
        GetComponent<BoxCollider2D>().enabled = true;
    }

    public void EnableExpand()
    {
        // This runs before the guard, so active tiles also get a new random sprite from the first
        // group and a scale reset.
        SetSprite(0);
        if (IsActive || IsWaitForExpand) return;
        UnactiveSprite.enabled = true;
        // The waiting state uses the normal sprite at full white with its collider enabled, which
        // makes the tile clickable.
        UnactiveSprite.color = new Color(1, 1, 1, 1);
        UnactiveSprite.sprite = LandExpandSprite_Normal;
        GetComponent<BoxCollider2D>().enabled = true;
        IsWaitForExpand = true;
    }
    
    public void ExpandDisplay()
    {
        SetSprite(0);
        if (IsActive) return;
        UnactiveSprite.enabled = true;
        // Display only: the tinted blank sprite is shown, but neither the collider nor
        // IsWaitForExpand is set.
        UnactiveSprite.color = new Color(0.733f, 0.859f, 0.772f, 1);
        UnactiveSprite.sprite = LandExpandSprite_Blank;
    }

    public void DisableExpand()
    {
        // The flag is cleared even on active tiles. The collider is disabled only on inactive
        // ones.
        IsWaitForExpand = false;
        if (IsActive) return;
        GetComponent<BoxCollider2D>().enabled = false;
        UnactiveSprite.enabled = false;
    }


    public void OnMouseDown()
    {
        // Only inactive tiles react, and their collider is on only after EnableExpand. The quick
        // scale-down undoes any hover enlargement.
        if (IsActive) return;
        Active();
        Scale(false, 0.02f);
        LandManager.instance.EndExpand();
    }

    /// <summary>
    /// 变更物品 并将坐标赋予物体
    /// </summary>
    public void SetItem(Drag_LandItem newItem)
    {
        if (!IsActive)
        {
            throw new Exception($"坐标为{Coordinate}的地块还未激活！");
        }

        thisItem = newItem;
        if (newItem != null)
        {
            // The card info records that the card now sits on the land at this coordinate.
            thisItem.thisCardInfo.SetPos(CardPos.Land, Coordinate);
            transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, 0);
        }
        else
        {
            // An empty tile sits at z -2, and an occupied tile at z 0.
            transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, -2);
        }
    }

    public void Grow(int num)
    {
        // Only items whose card type is "Plant" grow.
        if (thisItem != null && thisItem.thisCardInfo.Type == "Plant")
        {
            thisItem.Grow(num, true);
        }
    }

    /// <summary>
    /// 给地块添加buff 地块必须先被激活
    /// </summary>
    public void AddBuffEffect(BuffInfo buff)
    {
        // The buff is kept even on an empty tile. Duplicates are not filtered, and an occupied
        // tile applies the buff to the item immediately.
        BuffInfos.Add(buff);
        if (thisItem != null)
        {
            thisItem.ChangeBuffEffect(buff.BuffString.Item2, buff.BuffString.Item3, buff.BuffString.Item4);
        }
    }

    public void RemoveBuffEffect(BuffInfo buff, bool needDeleteSelf = false)
    {
        BuffInfos.Remove(buff);
        // The item loses the effect only when it does not hold the same buff itself (unless
        // needDeleteSelf is set) and is not being dragged.
        if (thisItem != null && (needDeleteSelf || !thisItem.BuffInfos.Contains(buff)) && !thisItem.isDrag)
        {
            thisItem.ChangeBuffEffect(buff.BuffString.Item2, buff.BuffString.Item3, buff.BuffString.Item4, false);
        }
    }


    public void OnMouseEnter()
    {
        LandExpandSprite.sortingOrder = 20;
        Suspend(true, 0.2f);
        if (IsWaitForExpand)
        {
            Scale(true, 0.2f);
            RuntimeManager.PlayOneShot("event:/Land/ExpandLand_InactiveLand_Hover");
        }
    }

    public void OnMouseExit()
    {
        LandExpandSprite.sortingOrder = 1;
        Suspend(false, 0.2f);
        if (IsWaitForExpand)
        {
            Scale(false, 0.2f);
        }
    }

    public void Suspend(bool up, float time = 0.2f)
    {
        // 检查是否正在执行动画，并取消执行
        if (tweener_Suspend != null && tweener_Suspend.IsActive())
        {
            tweener_Suspend.Kill();
        }
        // 重新启动动画
        tweener_Suspend = transform.DOLocalMoveY(up ? -Coordinate.x + 2.05f : -Coordinate.x + 2, time);
    }
    public void Scale(bool up, float time)
    {
        // 检查是否正在执行动画，并取消执行
        if (tweener_Scale != null && tweener_Scale.IsActive())
        {
            tweener_Scale.Kill(false);
        }
        // 重新启动动画
        tweener_Scale = transform.DOScale(up ? Vector3.one * 0.3f : Vector3.one * 0.276f, time);
    }
    public void SeasonChange(RoundBegin roundBegin)
    {
        // PassedRounds serves as the sprite group index. ChangeSprite ignores values outside 0..3.
        ChangeSprite(GameFlowManager.instance.PassedRounds);
    }

    public void ChangeSprite(int index)
    {
        if (index < 0 || index > 3)
        {
            return;
        }
        DownLand.color = new Color(1,1,1,1);
        // Cross-fade: the old sprite moves to DownLand, the new one fades in over 1.5 s, and
        // DownLand is hidden afterwards.
        DownLand.sprite = ThisLand.sprite;
        int randIndex = CommonFunc.RandomInt(0, 2);
        // SeasonSprites is grouped three per index, so index 2 draws from entries 6–8.
        ThisLand.sprite = SeasonSprites[index * 3 + randIndex];
        ThisLand.color = new Color(1,1,1,0);
        ThisLand.DOFade(1, 1.5f).OnComplete(() =>
        {
            DownLand.color = new Color(1,1,1,0);
        });
    }

    public void SetSprite(int index)
    {
        if (index < 0 || index > 3)
        {
            return;
        }

        if (index == 0)
        {
            Scale(false, 0.02f);
        }
        // The integer overload excludes the upper bound, giving 0, 1 or 2.
        int randIndex = UnityEngine.Random.Range(0, 3);
        ThisLand.sprite = SeasonSprites[index * 3 + randIndex];
    }
}
