using System.Collections.Generic;
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base for a gallery page: holds the shown units, a sort direction flag and an object pool.
/// </summary>
public class GalleryDisplayBaseHandler : MonoBehaviour
{
    public GameObject Page;
    public Transform Parent;
    public Gallery_Unit Prefab;

    public List<Gallery_Unit> Units;

    #region 排序相关

    /// <summary>
    /// Direction flag toggling between 1 and 0; each Sort call on that key flips it for the next
    /// press.
    /// </summary>
    public int SortType_Level = 1;

    #endregion

    #region 对象池

    [Header("对象池")]
    public int Capacity;
    private Queue<Gallery_Unit> pool = new Queue<Gallery_Unit>();
    #endregion

    #region 页面相关

    public virtual void Init()
    {
        SortType_Level = 1;
        for (int i = 0; i < Units.Count; i++)
        {
            Units[i].BackToPool();
        }
        Units.Clear();
        Display();
    }

    public virtual void Display()
    {

        Disactive();
    }

    public virtual void Disactive()
    {
        Page.SetActive(false);
    }

    public virtual void Active()
    {
        Page.SetActive(true);
        UpdateSortBtn();
    }

    /// <summary>
    /// 三种参数：Level、TimeLabel、GrowPeriod
    /// </summary>
    public virtual void Sort(string SortTypeName)
    {
    }

    public virtual void UpdateSortBtn()
    {
    }

    #endregion

    #region 对象池
    public Gallery_Unit GetFromPool()
    {
        // The pool grows one object at a time whenever it is empty, since a page shows every
        // card of its filter.
        if (pool.Count == 0)//没有则加
        {
            AddObjects(1);
        }
        return pool.Dequeue();
    }

    public void AddObjects(int count)
    {
        for (int i = 0; i < count; i++)
        {
            Gallery_Unit newObj = Instantiate(Prefab, Parent);
            pool.Enqueue(newObj);
        }
    }

    public void ReturnToPool(Gallery_Unit objectToReturn)
    {
        // Returned objects are hidden but stay parented under Parent.
        objectToReturn.gameObject.SetActive(false);
        pool.Enqueue(objectToReturn);
    }
    #endregion
}
