using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Base of a gallery cell (Gallery_Item, Gallery_Pendant). Remembers the page whose pool it belongs
/// to, exposes the sort keys the pages compare, and receives pointer enter/exit for the detail panels.
/// </summary>
public class Gallery_Unit : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    /// <summary>
    /// 所属页面（对象池）
    /// </summary>
    protected GalleryDisplayBaseHandler parentPool;

    #region 数据

    public virtual void SetData(GalleryDisplayBaseHandler pool)
    {
        parentPool = pool;
    }

    public virtual void SetData(GalleryDisplayBaseHandler pool, CardInfo card)
    {
        SetData(pool);
    }

    public virtual void SetData(GalleryDisplayBaseHandler pool, PendantInfo pendant)
    {
        SetData(pool);
    }

    /// <summary>
    /// Integer sort key ("Level", "TimeLabel", "GrowPeriod"); a unit without that key gives 0.
    /// </summary>
    public virtual int GetParameter(string name)
    {
        return 0;
    }

    /// <summary>
    /// String sort key ("ID") used to break ties; a unit without that key gives "".
    /// </summary>
    public virtual string GetParameterString(string name)
    {
        return "";
    }

    #endregion

    #region 对象池

    /// <summary>
    /// Hands the unit back to the page it was set up by; the page hides it and queues it for reuse.
    /// </summary>
    public void BackToPool()
    {
        parentPool.ReturnToPool(this);
    }

    #endregion

    #region 动画

    public virtual void AniInit()
    {
    }

    public virtual void ScaleAppear()
    {
    }

    public virtual void UnitAppear()
    {
    }

    #endregion

    #region 交互

    public virtual void OnPointerEnter(PointerEventData eventData)
    {
    }

    public virtual void OnPointerExit(PointerEventData eventData)
    {
    }

    #endregion
}
