/*
 * Serves as a scene singleton that holds inspector-assigned sprites, colors and cursor textures
 * and resolves them by name or ID. Most lookups scan an array or list for an exact sprite name and
 * fall back to a fixed index when nothing matches, so each such collection needs enough entries
 * for that index. ID lookups ask AddressableAssetManager first and use the local lists only when
 * it returns null. Type and category labels are overwritten with localized strings in Awake and
 * again in Start, and SetCursor switches the cursor texture and mouse hover detection together.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Localization;
using NaughtyAttributes;
using UnityEngine.UI;
using Spine.Unity;

public class ImageManager : MonoBehaviour
{
    public static ImageManager instance;

    [Header("鼠标")]
    public List<Texture2D> Cursors;
    public Disp_MouseCursorUpdate MouseDetect;

    #region 总结界面

    [HorizontalLine(2), Header("总结界面")]
    public List<Sprite> Conclusion_AwardNodeIcon;

    [Header("地面物品")]
    public Sprite[] LandItemDetail_NameBG;
    public Sprite[] LandItemDetail_TypeBG;

    #endregion

    #region Round
    [Header("Round")]
    public Sprite[] RoundMarkSeasonCircle;
    #endregion

    #region 指向箭头
    [Header("指向箭头")]
    public Sprite ArrowHead_Gray;
    public Sprite ArrowHead_Red;
    #endregion

    #region 背包物品

    [Header("背包物品")]
    public Sprite[] BagItem_BG;//背包物品背景

    #endregion

    #region Buff

    [Header("Buff")]
    public Sprite[] BuffBG;

    public Sprite[] BuffHead;

    public Sprite[] BuffObject;

    #endregion

    #region 包

    [HorizontalLine(2), Header("包")]
    public Sprite[] CardPack;

    public Sprite[] BigCardPack;

    public Sprite[] PendantPack;

    public Sprite[] BigPendantPack;

    #endregion

    #region 卡牌

    [HorizontalLine(2), Header("卡牌")]

    public Sprite[] Card_Outside;//卡牌底图

    public Sprite[] Card_Out;//卡牌外圈

    public Sprite[] Card_Middle;//卡牌内圈

    public Sprite[] Card_EffectBG;//卡牌效果区背景

    #region 图片展示
    [Header("图片展示")]
    public Sprite[] Card_Item_BG;
    #endregion

    #region 名称展示

    [Header("名称展示")]
    public Sprite[] Card_NameBG;

    public Sprite[] Card_NameDerivativeBG;

    #endregion

    #region 分类
    [Header("分类")]

    public Color[] Card_Item_TypeColor;//卡牌分类颜色

    /// <summary>
    /// TypeDic and LocalizedTypeDic are parallel: slot i of the localized array replaces slot i of
    /// the plain strings.
    /// </summary>
    public string[] TypeDic;

    public LocalizedString[] LocalizedTypeDic;
    #endregion

    #region 种类
    [Header("种类")]

    public Color[] Card_CategoryColor;//卡牌种类颜色

    /// <summary>
    /// Parallel to LocalizedCategoryDic in the same way as the type arrays above.
    /// </summary>
    public string[] CategoryDic;

    public LocalizedString[] LocalizedCategoryDic;
    #endregion

    #region 时间标签

    [Header("时间标签")]
    public Sprite[] Card_Spell_TimeLabelBG;

    public Sprite[] Card_Item_TimeLabelBG;

    public Sprite[] Card_Derivative_TimeLabelBG;

    #endregion

    [Header("五级卡牌显示")]
    public Sprite[] Level5_Sprite;

    #endregion

    #region Boss图片

    [HorizontalLine(2, EColor.Yellow), Header("Boss图片")]
    public Sprite[] Boss;

    #endregion

    #region 衍生物Self

    [HorizontalLine(2), Header("衍生物Self")]
    public Sprite[] DerivativeSelf;

    #endregion

    #region 图片集合

    [HorizontalLine(2), Header("图片集合")]
    public List<Sprite> CardPictures;

    public List<Sprite> PendantPictures;

    public List<Sprite> MapEventPictures;

    #endregion

    #region 方法

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(this.gameObject);
        }
        GetLocalization();
    }
    private void Start()
    {
        GetLocalization();
    }

    public void GetLocalization()
    {
        // The loop length comes from TypeDic, so LocalizedTypeDic must be at least as long; a null
        // localized entry keeps the inspector string.
        for (int i = 0;i < TypeDic.Length;i ++)
        {
            if (LocalizedTypeDic[i] != null)
            {
                // GetLocalizedString reads the currently selected locale, so these labels hold the
                // language active when this runs.
                TypeDic[i] = LocalizedTypeDic[i].GetLocalizedString();
            }
        }
        for (int i = 0; i < CategoryDic.Length; i++)
        {
            if (LocalizedCategoryDic[i] != null)
            {
                CategoryDic[i] = LocalizedCategoryDic[i].GetLocalizedString();
            }
        }
    }

    /// <summary>
    /// 根据名称获取Buff的图片
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public Sprite GetBuffObject(string name)
    {
        foreach (var sp in BuffObject)
        {
            if (sp.name == name)
            {
                return sp;
            }
        }
        // An unknown name falls back to the second sprite, so BuffObject needs at least two
        // entries.
        return BuffObject[1];
    }

    /// <summary>
    /// 根据名称获取BossID获取配图
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public Sprite GetBossPictureByID(string id)
    {
        // Drops the last character before matching, so an id "X3" is looked up as "X"; an empty id
        // makes Substring throw.
        id = id.Substring(0, id.Length - 1);
        foreach (var sp in Boss)
        {
            if (sp.name == id)
            {
                return sp;
            }
        }
        return Boss[0];
    }

    /// <summary>
    /// 根据名称获取图片
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public Sprite GetPictureByName(string name, bool isSpell)
    {
        foreach (var sp in CardPictures)
        {
            if (sp.name == name)
            {
                return sp;
            }
        }
        // Unmatched names fall back by kind: index 0 for non-spells, index 1 for spells, so
        // CardPictures needs two entries.
        if (!isSpell) return CardPictures[0];

        return CardPictures[1];
    }

    /// <summary>
    /// 根据ID获取图片
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public Sprite GetPictureByID(string id)
    {
        // Addressables are checked first; the local lists serve only as placeholders when that
        // returns null.
        Sprite sp = AddressableAssetManager.instance.GetPic(id);
        if (sp == null)
        {
            // IDs containing "P-" fall back to the first pendant picture, all others to the first
            // card picture.
            if (id.Contains("P-"))
                return PendantPictures[0];
            return CardPictures[0];
        }
        return sp;
    }

    /// <summary>
    /// 根据名称获取坠饰图片
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public Sprite GetPendantPictureByName(string name)
    {
        foreach (var sp in PendantPictures)
        {
            if (sp.name == name)
            {
                return sp;
            }
        }
        return PendantPictures[0];
    }

    /// <summary>
    /// 根据名称获取MapEvent图片
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public Sprite GetMapEventPictureByName(string name)
    {
        foreach (var sp in MapEventPictures)
        {
            if (sp.name == name)
            {
                return sp;
            }
        }
        return MapEventPictures[0];
    }

    /// <summary>
    /// 根据名称获取衍生物Self图片
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public Sprite GetDerivativeSelfByName(string name)
    {
        foreach (var sp in DerivativeSelf)
        {
            if (sp.name == name)
            {
                return sp;
            }
        }
        return DerivativeSelf[0];
    }

    /// <summary>
    /// 根据ID获取图片
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public Sprite GetDerivativeSelfByID(string id)
    {
        // Self pictures are stored under the "Self-" prefix, so id "A" is requested as "Self-A".
        Sprite sp = AddressableAssetManager.instance.GetPic("Self-" + id);
        if (sp == null)
        {
            return DerivativeSelf[0];
        }
        return sp;
    }

    #endregion

    #region 设置鼠标

    public void SetCursor(CursorType type)
    {
        // Only the default cursor keeps hover detection on, so MouseDetect cannot switch the
        // cursor back while a special one is set.
        if (type == CursorType.Default)
        {
            MouseDetect.NeedDetect = true;
        }
        else
        {
            MouseDetect.NeedDetect = false;

        }
        // Hotspot is the texture's top-left corner.
        Cursor.SetCursor(Cursors[(int)type], Vector2.zero, CursorMode.Auto);
    }

    #endregion
}
