/*
 * Loads the game's static tables (cards, pendants, disaster and boss entries, map events, glossary
 * entries, frog states and KPI data) from encrypted JSON files in the streaming assets folder into
 * one scene-wide singleton, and answers queries over them. Awake sets the current character index
 * from the save or from GameManager, then reads the seven tables. Start applies localized strings
 * and only then builds the name-keyed dictionaries, since names are replaced by localization. Most
 * queries keep only records for the current character or the neutral group named by CommonName.
 * Unlock handling reads a per-character unlock file and sets CanGainByPack on the shared card and
 * pendant records in place.
 */
using Common;
using MoreMountains.Tools;
using Newtonsoft.Json;
using NaughtyAttributes;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Unity.Services.Analytics;
using UnityEngine;
using UnityEngine.Localization.Settings;
using static Common.CommonFunc;

public class DataManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake; a later instance destroys its own GameObject.
    /// </summary>
    public static DataManager instance;

    [Header("职业")]
    public int NowCharacter;//职业序号
    [Tooltip("职业名称")]
    public List<string> CharacterNames;//职业名称
    [Tooltip("中立流派名称")]
    public string CommonName;

    #region 数据名称
    [Header("数据名称")]
    public string CardCollectionName;

    public string PendantCollectionName;

    public string DisasterCollectionName;

    public string MapEventName;

    public string EntryName;

    public string FrogStateName;

    public string KPIDataName;

    #endregion

    #region 灾年后缀
    [Header("灾年后缀")]
    public string Suffix_Disaster;
    public UnityEngine.Localization.LocalizedString LocalStr_Suffix_Disaster;
    #endregion

    #region DataReference
    /// <summary>
    /// Filled by LoadJsonToKPI; the properties in the KPI region read straight through this field
    /// on each access.
    /// </summary>
    [ReadOnly]public KPIData KPI;

    [Header("DataReference")]
    public ValueTableData ValueTypeTable;

    public RangeTableData RangeTable;

    public OrePossibilityData OrePossibilityTable;

    public SellParameterData SellParameter;

    public ChickenPossibilityData ChickenPossibility;

    public OriginDeckData OriginDeckData;

    public ConclusionProgressData ConclusionProgress;

    #endregion

    #region 灾年和Boss
    [Header("灾年和Boss")]
    public int DisasterStageStart; // 灾年起始阶段

    /// <summary>
    /// Offset used by GetBoss (Level - 1 == stage + BossStageStart) and by GetEndlessBoss, which
    /// picks "Frog5" when it is above zero and "Frog4" otherwise.
    /// </summary>
    public int BossStageStart;//Boss起始阶段
    #endregion

    #region 名称索引数据
    /// <summary>
    /// Built in Start from the localized card names; on a duplicate name the first card is kept.
    /// Values are the shared records, so GetCardByName clones before returning.
    /// </summary>
    public Dictionary<string, CardInfo> Dic_CardByName; // 卡牌名称->对应CardInfo键值对
    /// <summary>
    /// Built in Start from localized pendant names the same way; GetPendantByName copies the value
    /// before handing it out.
    /// </summary>
    public Dictionary<string, PendantInfo> Dic_PendantByName; // 挂件名称->对应PendantInfo键值对
#endregion

    #region 衍生卡牌数据
    /// <summary>
    /// Replaced in CreateDic_Card with the result of an EffectHandle range query over plant cards.
    /// </summary>
    public List<CardInfo> MushroomList; //蘑菇卡牌

    /// <summary>
    /// Filled in Awake, before localization, with references to the shared card records rather than
    /// clones.
    /// </summary>
    public List<CardInfo> DerivativeNoInsect;//非虫子的衍生卡牌
    /// <summary>
    /// DerivativeNoInsect grouped by card Level; levels with no such card have no key.
    /// </summary>
    public Dictionary<int, List<CardInfo>> Dict_DerivativeNoInsect;//非虫子的衍生卡牌根据等级分类
    #endregion

    #region Json数据
    [Header("Data")]
    [ReadOnly]public Class_CardCollection _cardCollection = new Class_CardCollection();

    [ReadOnly] public Class_PendantCollection _pendantCollection = new Class_PendantCollection();

    [ReadOnly] public Class_PendantCollection _disasterCollection = new Class_PendantCollection();

    [ReadOnly] public List<Class_MapEvent> _MapEvents = new List<Class_MapEvent>();

    [ReadOnly] public List<Class_Entry> _entries = new List<Class_Entry>();

    [ReadOnly] public List<FrogState> _frogStates = new List<FrogState>();

    /// <summary>
    /// Loaded on demand by HandleUnlock and GetlockedIDs from the current character's unlock file;
    /// element i holds the card and pendant IDs of unlock step i.
    /// </summary>
    [ReadOnly] public List<Class_UnlockLevel> UnlockLevelData;
    #endregion

    /// <summary>
    /// Throws if NowCharacter is outside CharacterNames.
    /// </summary>
    public string nowCharacterName => CharacterNames[NowCharacter];

    private string _cardFilePath => Application.streamingAssetsPath + "/" + CardCollectionName + ".json";

    private string _PendantFilePath => Application.streamingAssetsPath + "/" + PendantCollectionName + ".json";

    private string _DisasterFilePath => Application.streamingAssetsPath + "/" + DisasterCollectionName + ".json";

    private string _MapEventFilePath => Application.streamingAssetsPath + "/" + MapEventName + ".json";

    private string _EntryFilePath => Application.streamingAssetsPath + "/" + EntryName + ".json";

    private string _FrogStateFilePath => Application.streamingAssetsPath + "/" + FrogStateName + ".json";

    private string _KPIDataFilePath => Application.streamingAssetsPath + "/" + KPIDataName + ".json";

    /// <summary>
    /// Order matters: NowCharacter must be settled before GetDerivativeNoInsect, which filters by
    /// nowCharacterName, and the card table must be loaded before that filter runs.
    /// </summary>
    private void Awake()
    {
        // 单例模式实现
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
        }

        //根据存档读取NowCharacter
        if (SaveManager._instance != null)
        {
            // When a save is being continued the index comes from the archive's "CharacterIndex"
            // key; for a new run it comes from GameManager. With no SaveManager the serialized
            // value stays.
            if (SaveManager._instance.NeedLoad)
            {
                NowCharacter = ES3.Load<int>("CharacterIndex", SaveManager._instance.ArchiveSavePath);
            }
            else
            {
                NowCharacter = GameManager.instance.CharacterIndex;
            }
        }

        //读取
        #region 数据结构的表格的字典
        LoadJsonToEntryList();
        GetCardCollectionFromJson();
        GetPendantCollectionFromJson();
        LoadJsonToMapNodeList();
        GetDisasterCollectionFromJson();
        LoadJsonToFrogStateList();
        LoadJsonToKPI();
        #endregion

        #region 从Json读取字典 读取后就无法修改了
        // Must follow GetCardCollectionFromJson, since it scans _cardCollection.
        GetDerivativeNoInsect();
        #endregion
    }
    /// <summary>
    /// Localization has to run before the dictionaries are built, because their keys are the
    /// localized names; building them earlier would key them by the names stored in the JSON.
    /// </summary>
    private void Start()
    {
        GetLocalization();

        CreateDic_Card();
        CreateDic_Pendant();
    }

    [Button]
    public void GetLocalization()
    {
        Suffix_Disaster = LocalStr_Suffix_Disaster.GetLocalizedString();

        #region 词条数据
        foreach (Class_Entry entry in _entries)
        {
            // Entries use their ID as the name key and ID + "Explain" for the explanation, both in
            // the "Entry" table.
            entry.Name = LocalizationSettings.StringDatabase.GetLocalizedString("Entry", entry.ID);
            entry.Explain = LocalizationSettings.StringDatabase.GetLocalizedString("Entry", entry.ID + "Explain");
        }
        #endregion


        #region 卡牌信息
        foreach (CardInfo card in _cardCollection.Cards)
        {
            // Card keys are the card ID plus a suffix: an ID "A1" reads "A1-Name" and
            // "A1-EffectDescription" from the "Card" table.
            card.Name = LocalizationSettings.StringDatabase.GetLocalizedString("Card", card.ID + "-Name");
            card.EffectDescription = LocalizationSettings.StringDatabase.GetLocalizedString("Card", card.ID + "-EffectDescription");
            card.ResetLocalization();
        }
        #endregion

        #region 挂件信息
        foreach (PendantInfo pendant in _pendantCollection.Pendant)
        {
            pendant.Name = LocalizationSettings.StringDatabase.GetLocalizedString("Pendant", pendant.ID + "-Name");
            pendant.EffectDescription = LocalizationSettings.StringDatabase.GetLocalizedString("Pendant", pendant.ID + "-EffectDescription");
            pendant.Init();
        }

        foreach (PendantInfo card in _disasterCollection.Pendant)
        {
            // Disaster and boss records share PendantInfo but take their strings from the
            // "Disaster" table.
            card.Name = LocalizationSettings.StringDatabase.GetLocalizedString("Disaster", card.ID + "-Name");
            card.EffectDescription = LocalizationSettings.StringDatabase.GetLocalizedString("Disaster", card.ID + "-EffectDescription");
            card.Init();
        }
        #endregion

        #region 事件节点

        foreach (Class_MapEvent node in _MapEvents)
        {
            //获取key
            string key = node.ID.Contains("-") ? node.ID.Split('-')[0] : node.ID;
            node.Name = LocalizationSettings.StringDatabase.GetLocalizedString("Event", key + "-Name");
            node.Content = LocalizationSettings.StringDatabase.GetLocalizedString("Event", node.ID + "-Content");
            for (int i = 0; i < node.Choices.Count; i++)
            {
                // Choice keys are one-based: Choices[0] of "E1" reads "E1-Choice1-Description".
                node.Choices[i].Description = LocalizationSettings.StringDatabase.GetLocalizedString("Event", node.ID + $"-Choice{i + 1}-Description");
            }
        }

        #endregion

    }

    #region 卡牌部分
    /// <summary>
    /// Reads the whole file, passes it through CommonFunc.Decrypt, parses it with JsonUtility into
    /// the wrapper class, then calls Init on every card. If the file is missing it only logs, and
    /// _cardCollection keeps its previous value.
    /// </summary>
    public void GetCardCollectionFromJson()
    {
        if (File.Exists(_cardFilePath))
        {
            FileStream file = File.Open(_cardFilePath, FileMode.Open);
            StreamReader reader = new StreamReader(file);
            // JsonUtility parses only an object at the root, so the table comes as a wrapper with
            // a Cards list; the list-shaped tables further down use Newtonsoft's JsonConvert
            // instead.
            _cardCollection = JsonUtility.FromJson<Class_CardCollection>(Common.CommonFunc.Decrypt(reader.ReadToEnd()));

            //重刷数据
            foreach (CardInfo card in _cardCollection.Cards)
            {
                card.Init();
            }

            reader.Close();
            file.Close();

            Debug.Log("已从" + _cardFilePath + "读取文件");
        }
        else
        {
            Debug.Log(_cardFilePath + "不存在文件");
        }
    }

    /// <summary>
    /// Rebuilds the name dictionary from scratch on each call, so it can be rerun after
    /// localization changes names.
    /// </summary>
    public void CreateDic_Card()
    {
        Dic_CardByName = new Dictionary<string, CardInfo>();
        foreach (var pair in _cardCollection.Cards)
        {
            // A repeated name is logged and skipped, so lookups by that name always return the
            // first card in file order.
            if (!Dic_CardByName.ContainsKey(pair.Name))
            {
                Dic_CardByName.Add(pair.Name, pair);
            }
            else
            {
                Debug.LogError("[DM]卡牌名称重复：" + pair.Name);
            }
        }

        #region 蘑菇部分
        MushroomList = new List<CardInfo>();
        MushroomList = EffectHandle.GetCardInfoByRange("GetCollection(Name'Contain'蘑菇 & Type'Is'Plant & Name'NotContain'sprite)");
        #endregion
    }

    /// <summary>
    /// Keeps cards of the given level that can come from packs and belong to the current or neutral
    /// character; each result is a deep clone.
    /// </summary>
    public List<CardInfo> GetCardsByLevel(int level)
    {
        List<CardInfo> list = new List<CardInfo>();
        foreach (var card in _cardCollection.Cards)
        {
            if (card.Level == level && card.CanGainByPack == 1)
            {
                if (card.Character == nowCharacterName || card.Character == CommonName)
                {
                    list.Add(card.DeepClone());
                }
            }
        }
        return list;
    }

    /// <summary>
    /// Dictionary keys are names in the current language. When the locale index is not 0 and the
    /// caller passes a name containing Chinese, the name is mapped back to its table key and then
    /// to the current-language string before the lookup.
    /// </summary>
    public CardInfo GetCardByName(string name,bool istry = false)
    {
        CardInfo card = new CardInfo();

        if (GameManager.instance.LocaleIndex != 0 && CommonFunc.ContainsChinese(name))
        {
            string key = CommonFunc.GetKeyByChineseValue("Card", name);
            name = LocalizationSettings.StringDatabase.GetLocalizedString("Card", key);
        }
        if (Dic_CardByName.ContainsKey(name))
        {
            // Cloned so the caller's edits never reach the dictionary's shared record.
            return Dic_CardByName[name].DeepClone();
        }else if(!istry)
        {
            Debug.LogError("[DM]无法找到名字为" + name + "的卡牌");
        }

        // A miss returns a new, empty CardInfo, not null; istry only suppresses the error log.
        return card;
    }

    /// <summary>
    /// Linear scan by ID. With needCopy false the shared record itself is returned, so changes to
    /// it persist for every later query; HandleUnlock relies on this. A miss logs and returns an
    /// empty CardInfo.
    /// </summary>
    public CardInfo GetCardByID(string id,bool needCopy = true)
    {
        CardInfo card = new CardInfo();
        foreach (var cardinfo in _cardCollection.Cards)
        {
            if (cardinfo.ID == id)
            {
                if(needCopy)return cardinfo.DeepClone();
                else return cardinfo;
            }
        }
        Debug.LogError("[DM]无法找到ID为"+id + "的卡牌");

        return card;
    }

    /// <summary>
    /// Unlike the other list queries this one applies no character or CanGainByPack filter.
    /// </summary>
    public List<CardInfo> GetCardsByType(string type)
    {
        List<CardInfo> list = new List<CardInfo>();
        foreach (var card in _cardCollection.Cards)
        {
            if (card.Type == type)
            {
                list.Add(card.DeepClone());
            }
        }
        return list;
    }

    /// <summary>
    /// Same filter as GetCardsByLevel with Category in place of Level; results are clones.
    /// </summary>
    public List<CardInfo> GetCardsByCategory(string Category)
    {
        List<CardInfo> list = new List<CardInfo>();
        foreach (var card in _cardCollection.Cards)
        {
            if (card.Category == Category && card.CanGainByPack == 1)
            {
                if (card.Character == nowCharacterName || card.Character == CommonName)
                {
                    list.Add(card.DeepClone());
                }
            }
        }
        return list;
    }

    /// <summary>
    /// Appends to DerivativeNoInsect without clearing it, so a second call adds every match again.
    /// Cards of Category "Derivative" are kept unless their Type is "Insect" or "DisasterInsect".
    /// </summary>
    public void GetDerivativeNoInsect()
    {
        foreach (var card in _cardCollection.Cards)
        {
            if (card.Category == "Derivative" && card.Type != "Insect" && card.Type != "DisasterInsect")
            {
                if (card.Character == nowCharacterName || card.Character == CommonName)
                {
                    DerivativeNoInsect.Add(card);
                }
            }
        }

        // Replaces the dictionary each call; for cards at levels 1, 1 and 2 it yields {1: [a, b],
        // 2: [c]}.
        Dict_DerivativeNoInsect = DerivativeNoInsect.GroupBy(c => c.Level).ToDictionary(g => g.Key, g => g.ToList());
    }

    /// <summary>
    /// Combines the level and category filters; only pack-obtainable cards of the current or
    /// neutral character pass, each cloned.
    /// </summary>
    public List<CardInfo> GetCardsByLevelANDCategory(int level, string Category)
    {
        List<CardInfo> list = new List<CardInfo>();
        foreach (var card in _cardCollection.Cards)
        {
            if(card.Level == level && card.CanGainByPack == 1 && card.Category == Category)
            {
                if (card.Character == nowCharacterName || card.Character == CommonName)
                {
                    list.Add(card.DeepClone());
                }
            }
        }
        return list;
    }

    /// <summary>
    /// Character filter only; locked cards with CanGainByPack not 1 are included.
    /// </summary>
    public List<CardInfo> GetCards()
    {
        List<CardInfo> list = new List<CardInfo>();
        foreach (var card in _cardCollection.Cards)
        {
            if (card.Character == nowCharacterName || card.Character == CommonName)
            {
                list.Add(card.DeepClone());
            }
        }
        return list;
    }
    #endregion

    #region 挂件部分
    /// <summary>
    /// Same load path as the card table, parsed into Class_PendantCollection with Init run on each
    /// pendant.
    /// </summary>
    public void GetPendantCollectionFromJson()
    {
        if (File.Exists(_PendantFilePath))
        {
            FileStream file = File.Open(_PendantFilePath, FileMode.Open);
            StreamReader reader = new StreamReader(file);
            _pendantCollection = JsonUtility.FromJson<Class_PendantCollection>(Common.CommonFunc.Decrypt(reader.ReadToEnd()));

            //重刷数据
            foreach (var pendant in _pendantCollection.Pendant)
            {
                pendant.Init();
            }

            reader.Close();
            file.Close();

            Debug.Log("已从" + _PendantFilePath + "读取文件");
        }
        else
        {
            Debug.Log(_PendantFilePath + "不存在文件");
        }
    }

    /// <summary>
    /// A repeated pendant name is logged and skipped; the first one in file order stays.
    /// </summary>
    public void CreateDic_Pendant()
    {
        Dic_PendantByName = new Dictionary<string, PendantInfo>();
        foreach (var pair in _pendantCollection.Pendant)
        {
            if (!Dic_PendantByName.ContainsKey(pair.Name))
            {
                Dic_PendantByName.Add(pair.Name, pair);
            }
            else
            {
                Debug.LogError("[DM]挂件名称重复：" + pair.Name);
            }
        }
    }

    public bool IsPendantInNowCharacter(PendantInfo pendant)
    {
        return pendant.Character == nowCharacterName || pendant.Character == CommonName;
    }

    /// <summary>
    /// Returns shared records, not copies, and leaves out pendants already gained (HaveGain), so
    /// marking a result as gained removes it from later calls.
    /// </summary>
    public List<PendantInfo> GetPendantByLevel(int level)
    {
        List<PendantInfo> list = new List<PendantInfo>();
        foreach (var pendant in _pendantCollection.Pendant)
        {
            if (pendant.Level == level && !pendant.HaveGain && pendant.CanGainByPack == 1 && IsPendantInNowCharacter(pendant))
            {
                list.Add(pendant);
            }
        }
        return list;
    }

    /// <summary>
    /// Filters only on Level and Repeat; character, gained state and CanGainByPack are not checked.
    /// </summary>
    public List<PendantInfo> GetRepeatPendantByLevel(int level)
    {
        List<PendantInfo> list = new List<PendantInfo>();
        foreach (var pendant in _pendantCollection.Pendant)
        {
            if (pendant.Level == level && pendant.Repeat)
            {
                list.Add(pendant);
            }
        }
        return list;
    }

    /// <summary>
    /// Same Chinese-name mapping as GetCardByName. The match is copied with DeepCopyByBinary; a
    /// miss logs and returns null, not an empty object.
    /// </summary>
    public PendantInfo GetPendantByName(string Name)
    {
        if (GameManager.instance.LocaleIndex != 0 && CommonFunc.ContainsChinese(Name))
        {
            string key = CommonFunc.GetKeyByChineseValue("Pendant", Name);
            Name = LocalizationSettings.StringDatabase.GetLocalizedString("Pendant", key);
        }
        if (Dic_PendantByName.ContainsKey(Name))
        {
            return CommonFunc.DeepCopyByBinary<PendantInfo>(Dic_PendantByName[Name]);
        }

        Debug.LogError("[DM]无法找到Name为" + Name + "的可获得挂件");
        return null;
    }

    /// <summary>
    /// Skips pendants already gained and returns the shared record, so edits to the result change
    /// the master table.
    /// </summary>
    public PendantInfo GetPendantByID(string ID)
    {
        foreach (var pendant in _pendantCollection.Pendant)
        {
            if (pendant.ID == ID && !pendant.HaveGain)
            {
                return pendant;
            }
        }

        Debug.LogError("[DM]无法找到ID为" + ID + "的可获得挂件");
        return null;
    }

    /// <summary>
    /// Ignores gained state and logs nothing on a miss, returning null.
    /// </summary>
    public PendantInfo GetPendantInfoByID(string ID)
    {
        foreach (var pendant in _pendantCollection.Pendant)
        {
            if (pendant.ID == ID)
            {
                return pendant;
            }
        }
        return null;
    }

    #endregion

    #region 地图事件部分
    /// <summary>
    /// Exceptions from reading, decrypting or parsing are caught and logged; _MapEvents then keeps
    /// its previous value.
    /// </summary>
    private void LoadJsonToMapNodeList()
    {
        // 检查文件是否存在
        if (File.Exists(_MapEventFilePath))
        {
            try
            {
                // 读取JSON文件
                var json = Common.CommonFunc.Decrypt(File.ReadAllText(_MapEventFilePath));

                // 反序列化JSON数据
                _MapEvents = JsonConvert.DeserializeObject<List<Class_MapEvent>>(json);
            }
            catch (Exception ex)
            {
                Debug.LogError("读取或转换 JSON 失败: " + ex.Message);
            }
        }
        else
        {
            Debug.LogError("指定的 JSON 文件不存在");
        }
    }

    /// <summary>
    /// stage is zero-based: events are kept when LimitStage contains the text of stage + 1 (stage 1
    /// looks for "2", matching "2,3") or when LimitStage is "0", which admits every stage. The
    /// substring test runs on the raw string.
    /// </summary>
    public List<Class_MapEvent> GetMapEventsByStage(int stage)
    {
        List<Class_MapEvent> list = new List<Class_MapEvent>();
        foreach(Class_MapEvent _MapEvent in _MapEvents)
        {
           //已使用
            if (_MapEvent.Used == true )
            {
                continue;
            }
            //固定事件
            if (_MapEvent.isSubEvent == true)
            {
                continue;
            }
            //随机宝箱
            if (_MapEvent.ID == "Box")
            {
                continue;
            }
            //不可扩张土地
            if (_MapEvent.ID == "ExpandLand" && !LandManager.instance.CanExpandLand)
            {
                continue;
            }
            //限制职业
            if (_MapEvent.Character != nowCharacterName && _MapEvent.Character != CommonName)
            {
                continue;
            }
             //限制阶段
             if (_MapEvent.LimitStage.Contains((stage + 1).ToString()) || _MapEvent.LimitStage == "0")
             {
                list.Add(_MapEvent);
             }
        }
        return list;
    }

    public Class_MapEvent GetMapEventByID(string ID,bool ignoreUsed = false)
    {
        for (int i = 0; i < _MapEvents.Count; i++)
        {
            // Returns the first event with the ID; ignoreUsed lets events already marked Used be
            // returned as well.
            if (_MapEvents[i].ID == ID && (_MapEvents[i].Used == false || ignoreUsed))
            {
                return _MapEvents[i];
            }
        }
        Debug.Log("[DM]ID为" + ID + "的事件不存在或已使用");
        return null;
    }
    #endregion

    #region 灾年部分
    /// <summary>
    /// Same load path as the pendant table, into _disasterCollection.
    /// </summary>
    public void GetDisasterCollectionFromJson()
    {
        if (File.Exists(_DisasterFilePath))
        {
            FileStream file = File.Open(_DisasterFilePath, FileMode.Open);
            StreamReader reader = new StreamReader(file);
            _disasterCollection = JsonUtility.FromJson<Class_PendantCollection>(Common.CommonFunc.Decrypt(reader.ReadToEnd()));

            //重刷数据
            foreach (var pendant in _disasterCollection.Pendant)
            {
                pendant.Init();
            }

            reader.Close();
            file.Close();

            Debug.Log("已从" + _DisasterFilePath + "读取文件");
        }
        else
        {
            Debug.Log(_DisasterFilePath + "不存在文件");
        }
    }

    /// <summary>
    /// Shares the Chinese-name mapping with the other name lookups but scans the list by Name;
    /// returns the shared record regardless of HaveGain.
    /// </summary>
    public PendantInfo GetDisasterOrBossByName(string Name)
    {
        //如果语言不是中文，且名字包含中文
        if (GameManager.instance.LocaleIndex != 0 && CommonFunc.ContainsChinese(Name))
        {
            string key = CommonFunc.GetKeyByChineseValue("Disaster", Name);
            Name = LocalizationSettings.StringDatabase.GetLocalizedString("Disaster", key);
        }

        foreach (var disaster in _disasterCollection.Pendant)
        {
            if (disaster.Name == Name)
            {
                return disaster;
            }
        }
        Debug.LogError("[DM]无法找到Name为" + Name + "的灾年");
        return null;
    }

    public PendantInfo GetDisasterOrBossByID(string ID)
    {
        foreach (var disaster in _disasterCollection.Pendant)
        {
            if (disaster.ID == ID)
            {
                return disaster;
            }
        }
        Debug.LogError("[DM]无法找到ID为" + ID + "的灾年");
        return null;
    }

    /// <summary>
    /// Selects unclaimed "Disaster" entries for the current character at level GameStage + 1 +
    /// DisasterStageStart; the character test goes through HaveThisCharacter instead of a direct
    /// comparison.
    /// </summary>
    public List<PendantInfo> GetDisaster()
    {
        List<PendantInfo> list = new List<PendantInfo>();
        foreach (var disaster in _disasterCollection.Pendant)
        {
            if (disaster.Level == GameFlowManager.instance.GameStage + 1 + DisasterStageStart
                && disaster.Combo == "Disaster" 
                && disaster.HaveThisCharacter(nowCharacterName)
                && !disaster.HaveGain)
            {
                list.Add(disaster);
            }
        }
        return list;
    }

    /// <summary>
    /// Like GetDisasterOrBossByID but skips entries already gained.
    /// </summary>
    public PendantInfo GetBossByID(string ID)
    {
        foreach (var disaster in _disasterCollection.Pendant)
        {
            if (disaster.ID == ID && !disaster.HaveGain)
            {
                return disaster;
            }
        }
        Debug.LogError("[DM]无法找到ID为" + ID + "的可获得灾年");
        return null;
    }

    public PendantInfo GetEndlessBoss()
    {
        string EndlessBossID = BossStageStart > 0 ? "Frog5" : "Frog4";
        foreach (var disaster in _disasterCollection.Pendant)
        {
            if (disaster.ID == EndlessBossID)
            {
                return disaster;
            }
        }
        Debug.LogError("[DM]无法找到ID为" + EndlessBossID + "的灾年");
        return null;
    }

    /// <summary>
    /// Boss entries match when Level - 1 == stage + BossStageStart: stage 0 with BossStageStart 1
    /// selects Level 2. Gained state is not checked here.
    /// </summary>
    public List<PendantInfo> GetBoss(int stage)
    {
        List<PendantInfo> list = new List<PendantInfo>();
        foreach (var disaster in _disasterCollection.Pendant)
        {
            if (disaster.Combo == "Boss")
            {
                if(disaster.Character == nowCharacterName || disaster.Character == CommonName)
                {
                    if (disaster.Level - 1 == stage + BossStageStart)
                    {
                        list.Add(disaster);
                    }
                }
            }
        }
        return list;
    }

    /// <summary>
    /// Resets gained entries, including their SpecialVal and CountVal counters, so GetDisaster and
    /// GetBossByID can return them again.
    /// </summary>
    public void ClearDisasterUsed()
    {
        foreach (var disaster in _disasterCollection.Pendant)
        {
            if (disaster.HaveGain)
            {
                disaster.HaveGain = false;
                disaster.SpecialVal = 0;
                disaster.CountVal = 0;
            }
        }
    }

    #endregion

    #region 词条部分
    /// <summary>
    /// Same guarded Newtonsoft load as the map events; on failure _entries keeps its previous
    /// value.
    /// </summary>
    private void LoadJsonToEntryList()
    {
        // 检查文件是否存在
        if (File.Exists(_EntryFilePath))
        {
            try
            {
                // 读取JSON文件
                var json = CommonFunc.Decrypt(File.ReadAllText(_EntryFilePath));

                // 反序列化JSON数据
                _entries = JsonConvert.DeserializeObject<List<Class_Entry>>(json);
            }
            catch (Exception ex)
            {
                Debug.LogError("读取或转换 JSON 失败: " + ex.Message);
            }
        }
        else
        {
            Debug.LogError("指定的 JSON 文件不存在");
        }
    }

    public Class_Entry GetEntryByID(string ID)
    {
        // Callers pass the bare ID; "Burn" is looked up as "Entry-Burn".
        ID = "Entry-" + ID;
        for (int i = 0; i < _entries.Count; i++)
        {
            if (_entries[i].ID == ID)
            {
                return _entries[i];
            }
        }
        Debug.LogError("[DM]ID为" + ID + "的词条不存在");
        return null;
    }

    /// <summary>
    /// Joins every entry name with "|" into one alternation. Names made only of ASCII letters also
    /// add a lowercase form, and Distinct drops repeats, so "Poison" and "poison" give
    /// "Poison|poison" rather than a duplicate. Names are joined without escaping.
    /// </summary>
    public string GetEntryPattern()
    {
        return string.Join("|",
            _entries.SelectMany(entry =>
            {
                string nameCN = entry.Name;
                // 检查是否全是 ASCII 英文字母
                if (nameCN.All(c => c < 128 && char.IsLetter(c)))
                {
                    return new[] { nameCN, nameCN.ToLowerInvariant() };
                }
                else
                {
                    return new[] { nameCN };
                }
            }).Distinct()
        );
    }

    /// <summary>
    /// After Start these are the localized names.
    /// </summary>
    public List<string> GetEntryNames()
    {
        return _entries.Select(entry => entry.Name).ToList();
    }
    #endregion

    #region 青蛙状态部分
    /// <summary>
    /// Same guarded load for the frog state list.
    /// </summary>
    private void LoadJsonToFrogStateList()
    {
        // 检查文件是否存在
        if (File.Exists(_FrogStateFilePath))
        {
            try
            {
                // 读取JSON文件
                var json = CommonFunc.Decrypt(File.ReadAllText(_FrogStateFilePath));

                // 反序列化JSON数据
                _frogStates = JsonConvert.DeserializeObject<List<FrogState>>(json);
            }
            catch (Exception ex)
            {
                Debug.LogError("读取或转换 JSON 失败: " + ex.Message);
            }
        }
        else
        {
            Debug.LogError("指定的 JSON 文件不存在");
        }
    }
    /// <summary>
    /// First match by exact ID; a miss logs and returns null.
    /// </summary>
    public FrogState GetFrogStateByID(string ID)
    {
        for (int i = 0; i < _frogStates.Count; i++)
        {
            if (_frogStates[i].ID == ID)
            {
                return _frogStates[i];
            }
        }
        Debug.LogError("[DM]ID为" + ID + "的青蛙状态不存在");
        return null;
    }
    #endregion

    #region KPI
    /// <summary>
    /// Each accessor reads through KPI on every call, so a reloaded KPI is seen at once.
    /// </summary>
    public List<float> PredictKPIMultiplier => KPI.ForeseeKPIMultiplier;

    public List<float> PredictBossKPIMultiplier => KPI.ForeseeBossKPIMultiplier;

    public List<List<int>> YearDatas => KPI.YearDatas;

    public List<int> BossDatas => KPI.BossKPI;

    /// <summary>
    /// On a parse failure the exception is logged and KPI keeps its previous value.
    /// </summary>
    private void LoadJsonToKPI()
    {
        if (File.Exists(_KPIDataFilePath))
        {
            try
            {
                var json = CommonFunc.Decrypt(File.ReadAllText(_KPIDataFilePath));
                KPI = JsonConvert.DeserializeObject<KPIData>(json);
            }
            catch (Exception ex)
            {
                Debug.LogError("读取或转换 JSON 失败: " + ex.Message);
            }
        }
        else
        {
            Debug.LogError("指定的 JSON 文件不存在");
        }
    }

    /// <summary>
    /// Does nothing unless the save has "Unlock-&lt;character&gt;-Index". Otherwise it loads
    /// &lt;character&gt;Unlock.json and marks the IDs from each completed unlock step as obtainable
    /// from packs. Changes land on the in-memory shared records only; the data files are not
    /// written.
    /// </summary>
    public void HandleUnlock()
    {
        string SavePath = SaveManager._instance.ArchiveSavePath;
        if (ES3.KeyExists("Unlock-" + nowCharacterName + "-Index", SavePath))
        {
            int whichUnlock = ES3.Load<int>("Unlock-" + nowCharacterName + "-Index", SavePath);
            string path = Application.streamingAssetsPath + "/" + nowCharacterName + "Unlock.json";
            if (File.Exists(path))
            {
                try
                {
                    var json = CommonFunc.Decrypt(File.ReadAllText(path));
                    UnlockLevelData = JsonConvert.DeserializeObject<List<Class_UnlockLevel>>(json);
                }
                catch (Exception ex)
                {
                    Debug.LogError("读取或转换 JSON 失败: " + ex.Message);
                }
            }
            else
            {
                Debug.LogError("指定的 JSON 文件"+path+"不存在");
            }
            // Applies steps 0 to whichUnlock - 1: an index of 2 unlocks steps 0 and 1.
            for(int i = 0; i <= whichUnlock - 1; i++)
            {
                foreach (var cardID in UnlockLevelData[i].UnlockCardID)
                {
                    // needCopy false so the flag is set on the master record that the pack queries
                    // read, not on a throwaway clone.
                    CardInfo card = GetCardByID(cardID,false);
                    card.CanGainByPack = 1;
                    Debug.Log("【解锁】解锁了卡牌 " + card.Name);
                }
                foreach (var pendantID in UnlockLevelData[i].UnlockPendantID)
                {
                    // GetPendantByID skips pendants already gained, so this step expects them to
                    // be unclaimed.
                    PendantInfo pendant = GetPendantByID(pendantID);
                    pendant.CanGainByPack = 1;
                    Debug.Log("【解锁】解锁了挂件 " + pendant.Name);
                }
            }
        }
    }

    /// <summary>
    /// Returns the card and pendant IDs from step whichUnlock onward, the complement of what
    /// HandleUnlock opens: with five steps and an index of 2, steps 2 to 4 are listed. Without a
    /// saved index it starts at 0 and every step counts as locked.
    /// </summary>
    public List<string> GetlockedIDs()
    {
        string SavePath = SaveManager._instance.ArchiveSavePath;
        int whichUnlock = 0;
        List<string> lockedIDs = new List<string>();
        if (ES3.KeyExists("Unlock-" + nowCharacterName + "-Index", SavePath))
        {
            whichUnlock = ES3.Load<int>("Unlock-" + nowCharacterName + "-Index", SavePath);
        }
        string path = Application.streamingAssetsPath + "/" + nowCharacterName + "Unlock.json";
        if (File.Exists(path))
        {
            try
            {
                var json = CommonFunc.Decrypt(File.ReadAllText(path));
                UnlockLevelData = JsonConvert.DeserializeObject<List<Class_UnlockLevel>>(json);
            }
            catch (Exception ex)
            {
                Debug.LogError("读取或转换 JSON 失败: " + ex.Message);
            }
        }
        else
        {
            Debug.LogError("指定的 JSON 文件 " + path + " 不存在");
        }
        // Card and pendant IDs go into one mixed list, cards first for each step.
        for (int i = whichUnlock; i < UnlockLevelData.Count; i++)
        {
            lockedIDs.AddRange(UnlockLevelData[i].UnlockCardID);
            lockedIDs.AddRange(UnlockLevelData[i].UnlockPendantID);
        }
        return lockedIDs;
    }
    #endregion
}
