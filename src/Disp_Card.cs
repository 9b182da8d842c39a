/*
 * Renders one CardInfo onto a card prefab used by the shop and deck screens. UpdateView parses the
 * card's Type and Category strings into enum indices and uses them, with the 1-based Level, to
 * pick sprites, colours and labels from the ImageManager singleton and to choose which picture,
 * name, type and time-label objects are active. A card whose TemplateEffectDescription holds a '|'
 * also fills the SubCard child with the card named after it and fades that child in after a delay.
 * SetDataAppear scales and positions the card for the deck page before rendering it. Appear and
 * Disappear drive the CanvasGroup fade through one shared tweener, and Disappear can hand the
 * object back to DisplayCardPool.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 用于商店、牌组界面的通用卡牌显示
/// </summary>
public class Disp_Card : MonoBehaviour
{
    [Header("Set")] public TextMeshProUGUI TMP_Effect;
    /// <summary>
    /// Active only for cards whose Type is Plant; TMP_Growth then shows the card's GrowPeriod.
    /// </summary>
    public GameObject Growth; //生长需要伴随一个动态边框的显示
    public TextMeshProUGUI TMP_Growth; //生长需要伴随一个动态边框的显示

    [Header("卡牌背景")] public Image OutSide, Out, Middle, EffectBG;

    /// <summary>
    /// PictureBG is indexed by the category index. Pictures uses element 0 for categories 0 and 2
    /// and element 1 for category 1. UpdateView deactivates every element of both arrays before
    /// enabling the matching ones.
    /// </summary>
    [Header("图片展示")] public GameObject[] PictureBG, Pictures;
    //type决定
    public Image Pic_Spell, Pic_ItemBG, Pic_Item;
    public RectTransform Shadow;

    [Header("名字展示")] public Image Name_ItemOrSpell, Name_Derivative;
    public TextMeshProUGUI TMP_Name;

    [Header("分类")] public Image Image_TypeBG;
    public TextMeshProUGUI TMP_Type;

    private ImageManager _imageManager;

    //物品额外显示的
    [Header("种类")] public Image Image_CategoryBG;
    public TextMeshProUGUI TMP_Category;

    /// <summary>
    /// Indexed by category index; UpdateView hides all of them and shows only the card's own,
    /// giving it a level-based sprite.
    /// </summary>
    [Header("时间标签")] public Image[] TimeLabels;
    public TextMeshProUGUI TMP_TimeLabel;

    /// <summary>
    /// On a level-5 card that is not a derivative, image i takes ImageManager.Level5_Sprite[i], so
    /// that sprite array must be at least as long as this one.
    /// </summary>
    [Header("5级卡牌显示")] public Image[] Level5_NeedChangeImage;
    public Material Level5_Mat, Derivative_Level5_Mat;

    public CanvasGroup canvasGroup;
    /// <summary>
    /// One tween shared by Appear and Disappear. It is killed before each new fade so that two
    /// fades never fight over canvasGroup.alpha.
    /// </summary>
    private Tweener tweener;
    /// <summary>
    /// Renders the card named after the '|' in TemplateEffectDescription; haveSubCard records
    /// whether the last UpdateView found one, and SubCardAppear checks it.
    /// </summary>
    public Disp_Card SubCard;
    public bool haveSubCard;
    /// <summary>
    /// Read only by the TestChangeType inspector button.
    /// </summary>
    public CardType TestCardType;

    void Awake()
    {
        _imageManager = ImageManager.instance;
        canvasGroup = GetComponent<CanvasGroup>();
    }

    /// <summary>
    /// isSub marks a render made for a sub card. Such a render never loads a sub card of its own,
    /// so nesting stops at one level.
    /// </summary>
    public void UpdateView(CardInfo thisCardInfo, bool isSub = false)
    {
        // Re-read on each call so the lookups below do not depend on Awake having found an
        // instance.
        _imageManager = ImageManager.instance;

        // Enum.Parse throws if the string is not an enum member name. The resulting ints index
        // ImageManager arrays, while Level is 1-based (level 1 maps to index 0 wherever Level - 1
        // is used).
        var CardType = (int)System.Enum.Parse(typeof(CardType), thisCardInfo.Type);
        var CardCategory = (int)System.Enum.Parse(typeof(CardCategory), thisCardInfo.Category);
        var Level = thisCardInfo.Level;

        bool isDerivative = thisCardInfo.Category == global::CardCategory.Derivative.ToString();

        // Derivative cards index the two frame sprites by Level directly (a level-3 derivative
        // uses Card_Outside[3] and Card_Out[3]) and use element 1 for the middle and effect
        // backgrounds. All other cards use element 0 for all four.
        if (isDerivative)
        {
            OutSide.sprite = _imageManager.Card_Outside[Level];
            Out.sprite = _imageManager.Card_Out[Level];
            Middle.sprite = _imageManager.Card_Middle[1];
            EffectBG.sprite = _imageManager.Card_EffectBG[1];
        }
        else
        {
            OutSide.sprite = _imageManager.Card_Outside[0];
            Out.sprite = _imageManager.Card_Out[0];
            Middle.sprite = _imageManager.Card_Middle[0];
            EffectBG.sprite = _imageManager.Card_EffectBG[0];
        }

        foreach (var thisPicBG in PictureBG)
        {
            thisPicBG.SetActive(false);
        }

        foreach (var thisPic in Pictures)
        {
            thisPic.SetActive(false);
        }

        PictureBG[CardCategory].SetActive(true);
        if (CardCategory == (int)global::CardCategory.Item)
        {
            Pic_ItemBG.sprite = _imageManager.Card_Item_BG[CardType];
        }

        switch (CardCategory)
        {
            case 0:
            case 2:
                Pictures[0].SetActive(true);
                //3.27：调整了法术牌图集，不再使用策划图，只管用美术图
                Pic_Spell.gameObject.SetActive(true);
                Pic_Item.gameObject.SetActive(false);
                // When an AddressableAssetManager exists, the picture is looked up by card ID;
                // otherwise it is looked up by card name.
                if (AddressableAssetManager.instance != null)
                {
                    Pic_Spell.sprite = _imageManager.GetPictureByID(thisCardInfo.ID);
                    // A sprite carrying this particular name is swapped for CardPictures[1].
                    if(Pic_Spell.sprite.name=="太阳花")
                        Pic_Spell.sprite = _imageManager.CardPictures[1];
                }
                else
                {
                    Pic_Spell.sprite = _imageManager.GetPictureByName(thisCardInfo.Name, true);
                }

                break;
            case 1:
                Pic_Spell.gameObject.SetActive(false);
                Pic_Item.gameObject.SetActive(true);
                Pictures[1].SetActive(true);
                if (AddressableAssetManager.instance != null)
                {
                    Pic_Item.sprite = _imageManager.GetPictureByID(thisCardInfo.ID);
                }
                else
                {
                    Pic_Item.sprite = _imageManager.GetPictureByName(thisCardInfo.Name, true);
                }

                // The item image takes its sprite's native size, and the shadow's width is then
                // matched to it while its height is kept.
                Pic_Item.SetNativeSize();
                Shadow.sizeDelta =
                    new Vector2(Pic_Item.GetComponent<RectTransform>().sizeDelta.x, Shadow.sizeDelta.y);
                break;
        }

        TMP_Name.text = thisCardInfo.Name;
        switch (CardCategory)
        {
            case 0:
            case 1:
                Name_Derivative.gameObject.SetActive(false);
                Name_ItemOrSpell.gameObject.SetActive(true);
                Name_ItemOrSpell.sprite = _imageManager.Card_NameBG[Level - 1];
                break;
            case 2:
                Name_Derivative.gameObject.SetActive(true);
                Name_ItemOrSpell.gameObject.SetActive(false);
                Name_Derivative.sprite = _imageManager.Card_NameDerivativeBG[Level - 1];
                break;
            default:
                break;
        }

        // The type badge is hidden for category 0. Otherwise it takes its colour and label from
        // the type index.
        switch (CardCategory)
        {
            case 0:
                Image_TypeBG.transform.parent.gameObject.SetActive(false);
                break;
            case 1:
            case 2:
                Image_TypeBG.transform.parent.gameObject.SetActive(true);
                Image_TypeBG.color = _imageManager.Card_Item_TypeColor[CardType];
                TMP_Type.text = _imageManager.TypeDic[CardType];
                break;
            default:
                break;
        }


        Image_CategoryBG.color = _imageManager.Card_CategoryColor[CardCategory];
        TMP_Category.text = _imageManager.CategoryDic[CardCategory];


        TMP_TimeLabel.text = thisCardInfo.TimeLabel.ToString();
        foreach (var timeLabel in TimeLabels)
        {
            timeLabel.gameObject.SetActive(false);
        }

        TimeLabels[CardCategory].gameObject.SetActive(true);
        switch (CardCategory)
        {
            case 0:
                TimeLabels[CardCategory].sprite = _imageManager.Card_Spell_TimeLabelBG[Level - 1];
                break;
            case 1:
                TimeLabels[CardCategory].sprite = _imageManager.Card_Item_TimeLabelBG[Level - 1];
                break;
            case 2:
                TimeLabels[CardCategory].sprite = _imageManager.Card_Derivative_TimeLabelBG[Level - 1];
                break;
        }

        if (thisCardInfo.Type == global::CardType.Plant.ToString())
        {
            Growth.SetActive(true);
            TMP_Growth.text = thisCardInfo.GrowPeriod.ToString();
        }
        else
        {
            Growth.SetActive(false);
        }

        TMP_Effect.text = thisCardInfo.EffectDescription.ToString();

        // Non-derivative level-5 cards swap both sprite and material. Derivatives keep their
        // sprites and only take Derivative_Level5_Mat.
        if (thisCardInfo.Level == 5)
        {
            for (int i = 0; i < Level5_NeedChangeImage.Length; i++)
            {
                if (!isDerivative)
                {
                    Level5_NeedChangeImage[i].sprite = _imageManager.Level5_Sprite[i];
                    Level5_NeedChangeImage[i].material = Level5_Mat;
                }
                else
                {
                    Level5_NeedChangeImage[i].material = Derivative_Level5_Mat;
                }
            }
        }
        else
        {
            // Other levels clear the material, so a reused card does not keep a level-5 look.
            for (int i = 0; i < Level5_NeedChangeImage.Length; i++)
            {
                Level5_NeedChangeImage[i].material = null;
            }
        }

        // With a template such as "A|B", Split('|')[1] yields "B", and that card is rendered into
        // SubCard. isSub blocks this branch inside the sub card's own render.
        if (thisCardInfo.TemplateEffectDescription.Contains("|") && !isSub)
        {
            var subCard = DataManager.instance.GetCardByName(thisCardInfo.TemplateEffectDescription.Split('|')[1],
                false);
            SubCard.UpdateView(subCard, true);
            haveSubCard = true;
            SubCardAppear();
        }
        else
        {
            haveSubCard = false;
            SubCardDisappear();
        }
    }

    /// <summary>
    /// Overrides canvas sorting onto the "DeckPage" layer, sets the object layer and scale, and
    /// renders the card. It then moves the card to pos and shows it with Appear's default zero
    /// duration.
    /// </summary>
    public void SetDataAppear(Vector2 pos, CardInfo card, bool isSub = false)
    {
        GetComponent<Canvas>().overrideSorting = true;
        GetComponent<Canvas>().sortingLayerID = SortingLayer.NameToID("DeckPage");
        gameObject.layer = 9;
        transform.localScale = Vector3.one * 0.0035f;
        UpdateView(card, isSub);
        transform.position = pos;
        // A card placed below y = -1.7 is moved up by 3.29 units; for example, y = -2 becomes
        // 1.29.
        if (transform.position.y < -1.7)
        {
            transform.position = new Vector2(transform.position.x, transform.position.y + 3.29f);
        }

        Appear();
    }

    /// <summary>
    /// With the default duration of 0, the fade completes without a visible transition.
    /// </summary>
    public void Appear(float duration = 0)
    {
        if (tweener != null && tweener.IsActive())
            tweener.Kill();
        tweener = canvasGroup.DOFade(1, duration).SetEase(Ease.OutSine);
    }

    /// <summary>
    /// The running tween is killed before alpha is zeroed, so an unfinished fade-in cannot raise it
    /// again.
    /// </summary>
    public void Disappear(bool needReturnPool = true)
    {
        if (tweener != null && tweener.IsActive())
            tweener.Kill();
        canvasGroup.alpha = 0;
        if (needReturnPool)
            DisplayCardPool.Instance.ReturnToPool(this);
    }

    /// <summary>
    /// The sub card is activated at alpha 0. It then fades in over 0.1s after a 0.3s delay that
    /// ignores time scale.
    /// </summary>
    public void SubCardAppear()
    {
        if (SubCard != null && haveSubCard)
        {
            SubCard.gameObject.SetActive(true);
            SubCard.GetComponent<CanvasGroup>().alpha = 0;

            DOVirtual.DelayedCall(0.30f, () =>
            {
                SubCard.Appear(0.1f);
            }, true);
        }
    }

    /// <summary>
    /// haveSubCard is left unchanged here, so a later SubCardAppear can show the same sub card
    /// again.
    /// </summary>
    public void SubCardDisappear()
    {
        if (SubCard != null)
        {
            SubCard.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Inspector button that applies TestCardType's colour and label to the type badge, using the
    /// ImageManager cached in Awake.
    /// </summary>
    [NaughtyAttributes.Button("测试类型")]
    public void TestChangeType()
    {
        var CardType = (int)this.TestCardType;

        Image_TypeBG.transform.parent.gameObject.SetActive(true);
        Image_TypeBG.color = _imageManager.Card_Item_TypeColor[CardType];
        TMP_Type.text = _imageManager.TypeDic[CardType];
    }
}
