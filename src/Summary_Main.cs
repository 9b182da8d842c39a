/*
 * Runs the end-of-run summary screen. Awake loads the run's saved statistics, updates pass
 * achievements and the best difficulty per character, and scores each category scaled by a
 * difficulty factor. It then resets and schedules the child panels' staggered animations, writes a
 * game record, and deletes the run's manager save keys. The order matters: SetSummary reads the
 * fields SetData fills, RecordThisGame reads the TotalScore and JobIndex from SetSummary, and it
 * loads the manager saves before Awake deletes them. Start queues one-time unlocks, and a double
 * click finishes every animation at once.
 */
using Common;
using DG.Tweening;
using FMODUnity;
using NaughtyAttributes;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Localization.Settings;

public class Summary_Main : MonoBehaviour
{
	public static Summary_Main instance;
	[Header("数据")]
	public int Difficulty;
	public bool IsPassed;
	public int PassedYear;
	public int EndlessPassedYear;
	public float GameTime;
	public int PassedDisaster;
	public int PassedBoss;
	public long Income;
	public int TotalKPI;
	public string CharacterID;
	private int TotalScore;
	private List<KeyValuePair<string, int>> CardsRank;
	private List<KeyValuePair<string, int>> PendantsRank;
	public int DerivativeNum;
	public int TimeExplodeNum;
	public bool isPredict;

	/// <summary>
	/// A score below one interval still gives index 1, so the index never reaches zero, and it is
	/// capped at 50.
	/// </summary>
	public int JobIndex => Mathf.Clamp(TotalScore / Summary_Score.JobIntervalScore, 1, 50);

	[Header("引用")]
	public GameObject GO_BeginEffect;
	public TextMeshProUGUI TMP_BeginEffect;
	public Transform Logo;
	public RectTransform Rect_Main;
	public List<Summary_Entry> Summary_Entries;
	public Summary_Income Summary_Income;
	public Summary_Rank Summary_Rank;
	public Summary_Score Summary_Score;
	public Transform Btn_Confirm;
	public GameObject Exp;
	public Summary_Exp Summary_Exp;
	public Summary_Unlock Summary_Unlock;
	public float Interval_Entry;
	public float Interval_Income;
	public float Interval_Rank;
	public float Interval_Score;
	public float Interval_AfterScore;

	[Header("经验值出现向上推动")]
	public List<float> List_GoalPosY;
	public List<RectTransform> List_RectNeedUp;
	public float Duration_MainUp;

	[Header("解锁和等级")]
	public bool needExp;
	public float Duration_MainLeft;
	private Sequence seq;
	private Tweener tweener_Unlock;

	[Header("数字滚动音效")]
	public int ActiveNumberScrollCount;
	public StudioEventEmitter SFX_NumberScroll;

	[Header("离开")]
	public CanvasGroup CanvasGroup;
	public float Duration_Leave;
	public GameObject PlotPage;

	private void Awake()
	{
		instance = this;
		SetData();
		SetSummary();
		InitAni();
		Display();
		RecordThisGame();

		// These keys are removed only after RecordThisGame has loaded them; deleting them earlier
		// would leave that record without its land, pendant, card and bag data.
		string totalPath = SaveManager._instance.ArchiveSavePath;
		ES3.DeleteKey("BagManager", totalPath);
		ES3.DeleteKey("PendantManager", totalPath);
		ES3.DeleteKey("CardManager", totalPath);
		ES3.DeleteKey("LandManager", totalPath);
	}

	private void Start()
	{
		// Unlocks are queued here, after Awake has already reset the unlock panel through InitAni.
		CheckBagUnlock();
		CheckBeginEffectUnlock();
	}

	public void StartSFXNumberScroll()
	{
		ActiveNumberScrollCount++;
		// Only the first active scroller starts the sound; later ones just raise the count. In
		// StopSFXNumberScroll the sound stops when the count returns to zero.
		if (ActiveNumberScrollCount == 1)
		{
			SFX_NumberScroll.Play();
		}
	}

	public void StopSFXNumberScroll()
	{
		ActiveNumberScrollCount--;
		if (ActiveNumberScrollCount == 0)
		{
			SFX_NumberScroll.Stop();
		}
	}

	[Button]
	public void Exit()
	{
		// Stops the sound without regard to the scroll count, then blocks input, fades the canvas
		// and shows the plot page.
		SFX_NumberScroll.Stop();
		CanvasGroup.interactable = false;
		CanvasGroup.DOFade(0f, Duration_Leave);
		PlotPage.SetActive(true);
	}

	private List<KeyValuePair<string, int>> GetTop3Entries(Dictionary<string, int> dict)
	{
		// OrderByDescending is stable, so equal values keep the dictionary's enumeration order. A
		// dictionary with fewer than three entries gives a shorter list.
		return dict.OrderByDescending(pair => pair.Value).Take(3).ToList();
	}

	public void SetData()
	{
		string totalPath = SaveManager._instance.ArchiveSavePath;

		Class_GameFlowManagerSave gameFlowManagerSave = ES3.Load<Class_GameFlowManagerSave>("GameFlowManager", totalPath);
		PassedYear = gameFlowManagerSave.PassedYears;
		TimeExplodeNum = gameFlowManagerSave.TimeExplodeNum;
		DerivativeNum = gameFlowManagerSave.DerivativeNum;

		GameTime = ES3.Load<float>("ThisGameTime", totalPath);
		ArchiveInfo archiveInfo = ES3.Load<ArchiveInfo>("Info", SaveManager._instance.ArchiveSavePath);
		// Adds this run's time to the archive-wide total, then resets the game manager's per-run
		// counter.
		archiveInfo.TotalGameTime += GameTime;
		ES3.Save("Info", archiveInfo, SaveManager._instance.ArchiveSavePath);
		GameManager.instance.ThisGameTime = 0f;

		PassedDisaster = ES3.Load<int>("Record-PassedTimes_Disaster", totalPath);
		PassedBoss = ES3.Load<int>("Record-PassedTimes_Boss", totalPath);
		EndlessPassedYear = ES3.Load<int>("Record-PassedTimes_Endless", totalPath);
		Income = CommonFunc.LoadNum("Record-TotalIncome", totalPath, 0);
		TotalKPI = ES3.Load<int>("Record-TotalKPI", totalPath);
		Difficulty = ES3.Load<int>("Difficulty", totalPath);
		CharacterID = ES3.Load<string>("CharacterID", totalPath);
		isPredict = ES3.Load<bool>("IsPredict", totalPath);
		IsPassed = gameFlowManagerSave.IsPassed;

		Dictionary<string, int> Dictionary_CardIncome = ES3.Load<Dictionary<string, int>>("Record-Dictionary_CardIncome", totalPath);
		Dictionary<string, int> Dictionary_PendantIncome = ES3.Load<Dictionary<string, int>>("Record-Dictionary_PendantIncome", totalPath);
		CardsRank = GetTop3Entries(Dictionary_CardIncome);
		PendantsRank = GetTop3Entries(Dictionary_PendantIncome);
		// The rank panel gets the top three cards and pendants by income before its animation is
		// scheduled.
		Summary_Rank.SetData(CardsRank, PendantsRank);

		// The flow save is removed after its values have been copied into fields above.
		ES3.DeleteKey("GameFlowManager", totalPath);

		if (IsPassed)
		{
			CheckAch_Pass();

			//最高难度
			int val = -1;
			// Best passed difficulty per character. A missing key starts at -1, so the first pass
			// stores Difficulty; later runs can only raise it. For example, a stored 7 and a run
			// at 5 keeps 7.
			string key = "PassMaxDifficulty-" + CharacterID;
			if (ES3.KeyExists(key, totalPath))
			{
				val = ES3.Load<int>(key, totalPath);
			}
			val = Mathf.Max(val, Difficulty);
			ES3.Save(key, val, totalPath);

			CheckAch_AllGame();
			CheckAch_Pass();
		}
	}

	private void CheckBagUnlock()
	{
		if (!IsPassed)
		{
			return;
		}
		if (SaveManager._instance.LoadTimes > 0)
		{
			return;
		}
		// Runs only on a passed run with a LoadTimes of zero. It flips the skin from 0 to 1,
		// queues it for the unlock panel and saves the list back; a missing or already unlocked
		// skin changes nothing.
		List<Class_BagSkin> bagskinlist = ES3.Load<List<Class_BagSkin>>("BagSkin", SaveManager._instance.ArchiveSavePath);
		Class_BagSkin ss = bagskinlist.FirstOrDefault(e => e.SkinName == "StarNight");
		if (ss != null && ss.UnLocked == 0)
		{
			ss.UnLocked = 1;
			Summary_Unlock.AddUnlockUnit(UnlockType.Skin, "StarNight");
			ES3.Save("BagSkin", bagskinlist, SaveManager._instance.ArchiveSavePath);
		}
	}

	private void CheckBeginEffectUnlock()
	{
		if (!IsPassed)
		{
			return;
		}
		List<Class_BeginEffect> beginEffectList = ES3.Load<List<Class_BeginEffect>>("BeginEffect", SaveManager._instance.ArchiveSavePath);
		// Same pattern as CheckBagUnlock, but without the LoadTimes check.
		Class_BeginEffect ss = beginEffectList.FirstOrDefault(e => e.ID == "FirstNoKPI");
		if (ss != null && ss.UnLocked == 0)
		{
			ss.UnLocked = 1;
			Summary_Unlock.AddUnlockUnit(UnlockType.BeginEffect, "FirstNoKPI");
			ES3.Save("BeginEffect", beginEffectList, SaveManager._instance.ArchiveSavePath);
		}
	}

	public void RecordThisGame()
	{
		string total_path = SaveManager._instance.ArchiveSavePath;

		Class_GameRecord gameRecord = new Class_GameRecord();
		gameRecord.GameDate = ES3.Load<DateTime>("GameDate", total_path);
		gameRecord.IsPassed = IsPassed;
		gameRecord.CharacterID = CharacterID;
		gameRecord.PassedYear = PassedYear;
		gameRecord.Score = TotalScore;
		gameRecord.JobIndex = JobIndex;
		gameRecord.RealTime = GameTime;
		gameRecord.Seed = ES3.Load<string>("Seed", total_path);
		gameRecord.Income = Income;
		gameRecord.TotalKPI = TotalKPI;
		gameRecord.DifficultyIndex = Difficulty;
		gameRecord.IsPredict = isPredict;
		gameRecord.NodeRecords = ES3.Load<List<NodeRecord>>("NodeRecords", total_path);
		gameRecord.BeginEffectID = GameManager.instance.BeginEffectID;

		Class_LandManagerSave landManagerSave = ES3.Load<Class_LandManagerSave>("LandManager", total_path);
		// Each tile is copied with its position and active flag; a tile with no item gets a null
		// item ID.
		gameRecord.LandSaves = landManagerSave.LandList.Select(data =>
		{
			RecordLandSave curLandInfo = new RecordLandSave();
			curLandInfo.x = data.x;
			curLandInfo.y = data.y;
			curLandInfo.isActive = data.isActive;
			curLandInfo.itemID = data.item == null ? null : data.item.ID;
			return curLandInfo;
		}).ToList();

		Class_PendantManagerSave pendantManagerSave = ES3.Load<Class_PendantManagerSave>("PendantManager", total_path);
		gameRecord.Pendants = pendantManagerSave.allPendant.Select(p => p.ID).ToList();
		gameRecord.RepeatNum = pendantManagerSave.RepeatNum;

		Class_CardManagerSave cardManagerSave = ES3.Load<Class_CardManagerSave>("CardManager", total_path);
		Class_BagManagerSave bagManagerSave = ES3.Load<Class_BagManagerSave>("BagManager", total_path);
		// The card list merges the bag, hand and discard piles by extending the loaded bag list
		// itself; nothing here saves that list back.
		List<CardInfo> cardInfos = bagManagerSave.BagCardInfos;
		Dictionary<string, int> DinvInfo = new Dictionary<string, int>();
		// A save without derivatives records an empty dictionary instead of null.
		if (bagManagerSave.Derivatives != null)
		{
			DinvInfo = bagManagerSave.Derivatives;
		}
		cardInfos.AddRange(cardManagerSave.HandCards);
		cardInfos.AddRange(cardManagerSave.DiscardCards);
		gameRecord.Cards = cardInfos.Select(p => p.ID).ToList();
		gameRecord.Derivatives = DinvInfo;

		SaveManager._instance.AddGameRecord(gameRecord);
	}

	/// <summary>
	/// Returns the raw, unscaled score for one category name; an unknown name scores 0.
	/// </summary>
	public int CalculateScore(string state)
	{
		switch (state)
		{
			case "PassedYear":
				return PassedYear * 10;
			case "GameTime":
				if (!IsPassed)
				{
					return 0;
				}
				// Each passed year allows 120 seconds. With PassedYear 10 the budget is 1200 s: a
				// GameTime of 1000 gives 500, and 1500 is 300 s over, or 5 whole minutes, giving
				// 495. The score bottoms out at 100 once a run is 400 minutes over.
				float deltaTime = GameTime - PassedYear * 120;
				if (deltaTime <= 0f)
				{
					return 500;
				}
				else
				{
					int val = (int)(deltaTime / 60);
					return Mathf.Max(500 - val, 100);
				}
			case "PassedDisaster":
				return PassedDisaster * 10;
			case "PassedBoss":
				return PassedBoss * 100;
			case "EndlessPassedYear":
				return EndlessPassedYear * 20;
			case "Income":
				// Counted in whole thousands: the first 50 are worth 4 points each, the next 50
				// are worth 2, and the next 100 are worth 1, so the score caps at 400. Income
				// 130000 gives 200 + 100 + 30 = 330. The final Max guards negative income.
				int basicIncome = (int)Math.Min(Income / 1000, 50) * 4;
				int additionalIncome1 = (int)Math.Min(Math.Max((Income / 1000) - 50, 0), 50) * 2;
				int additionalIncome2 = (int)Math.Min(Math.Max((Income / 1000) - 100, 0), 100);
				return Mathf.Max(0, basicIncome + additionalIncome1 + additionalIncome2);
			default:
				return 0;
		}
	}

	[Button]
	public void SetSummary()
	{
		// Difficulty 0 gives 0.8 and difficulty 1 gives 1.0, rising to 3.0 at 14, where Lerp
		// clamps. Results are rounded to two decimals: difficulty 7 gives 1 + 2 × 6/13 ≈ 1.923,
		// which rounds to 1.92.
		float factor = 0f;
		if (Difficulty == 0)
		{
			factor = 0.8f;
		}
		else
		{
			factor = Mathf.Round(Mathf.Lerp(1f, 3f, ((float)Difficulty - 1f) / 13) * 100f) / 100;
		}

		// Each category is scaled and truncated on its own, so TotalScore is the sum of truncated
		// parts. PassedYear 10 at factor 1.92 gives 192.
		int score_passedYear = (int)(CalculateScore("PassedYear") * factor);
		int score_gameTime = (int)(CalculateScore("GameTime") * factor);
		int score_passedDisaster = (int)(CalculateScore("PassedDisaster") * factor);
		int score_passedBoss = (int)(CalculateScore("PassedBoss") * factor);
		int score_endlessPassedYear = (int)(CalculateScore("EndlessPassedYear") * factor);
		int score_income = (int)(CalculateScore("Income") * factor);

		// Entries map to the categories by fixed index 0 to 5, so the list needs at least six
		// items.
		Summary_Entries[0].SetData(PassedYear.ToString(), score_passedYear, factor);
		Summary_Entries[1].SetData(CommonFunc.FormatTime(GameTime), score_gameTime, factor);
		Summary_Entries[2].SetData(PassedDisaster.ToString(), score_passedDisaster, factor);
		Summary_Entries[3].SetData(PassedBoss.ToString(), score_passedBoss, factor);
		Summary_Entries[4].SetData(EndlessPassedYear.ToString(), score_endlessPassedYear, factor);
		Summary_Entries[5].SetData(CommonFunc.FormatNumber(Income), score_income, factor);

		TotalScore = score_passedYear + score_gameTime + score_passedDisaster + score_passedBoss +
			score_endlessPassedYear + score_income;
		Summary_Score.SetData(TotalScore);
	}

	[Button]
	public void CompleteAni()
	{
		// hasComplete makes the skip run once; later double clicks return here.
		if (hasComplete)
		{
			return;
		}
		hasComplete = true;

		foreach (Summary_Entry summary_Entry in Summary_Entries)
		{
			summary_Entry.CompleteAni();
		}
		Summary_Income.CompleteAni();
		Summary_Rank.CompleteAni();
		Summary_Score.CompleteAni();
		if (seq != null && seq.IsActive())
		{
			seq.Complete();
		}
		// When experience is shown, its panel is started with TotalScore and finished at once, and
		// the sideways unlock slide is also finished.
		if (needExp)
		{
			Summary_Exp.Display(TotalScore);
			Summary_Exp.CompleteAni();
			Summary_Unlock.CompleteAni();
			if (tweener_Unlock != null && tweener_Unlock.IsActive())
			{
				tweener_Unlock.Complete();
			}
		}
		Btn_Confirm.gameObject.SetActive(true);
		SFX_NumberScroll.Stop();
	}

	[Button]
	public void InitAni()
	{
		foreach (Summary_Entry summary_Entry in Summary_Entries)
		{
			summary_Entry.InitDisplay();
		}
		Summary_Income.Init();
		Summary_Rank.Init();
		Summary_Score.Init();
		Summary_Unlock.InitAni();
		Btn_Confirm.localScale = Vector3.zero;
		// Display moves the logo from this Y of 705 to 438 over 0.3 s; that tween is not part of
		// seq, so completing seq does not finish it.
		Logo.localPosition = new Vector3(Logo.localPosition.x, 705f, Logo.localPosition.z);
	}

	[Button]
	public void Display()
	{
		// An empty begin-effect ID hides the label; otherwise the text comes from the BeginEffect
		// localization table, keyed by that ID.
		if (GameManager.instance.BeginEffectID == "")
		{
			GO_BeginEffect.SetActive(false);
		}
		else
		{
			GO_BeginEffect.SetActive(true);
			TMP_BeginEffect.text = LocalizationSettings.StringDatabase.GetLocalizedString("BeginEffect", GameManager.instance.BeginEffectID);
		}

		if (seq != null && seq.IsActive())
		{
			seq.Kill();
		}
		seq = DOTween.Sequence();
		Logo.DOLocalMoveY(438f, 0.3f);
		// Every delay is measured from this call. Entry i starts at i × Interval_Entry, and
		// income, rank and score each add their own interval. With six entries at 0.2 and an
		// Interval_Income of 0.5, income starts at 1.7.
		float delay = 0f;
		foreach (Summary_Entry summary_Entry in Summary_Entries)
		{
			summary_Entry.Display(delay);
			delay += Interval_Entry;
		}
		delay += Interval_Income;
		Summary_Income.Display(Income, TotalKPI, delay);

		delay += Interval_Rank;
		Summary_Rank.Display(delay);

		delay += Interval_Score;
		Summary_Score.Display(delay);

		delay += Interval_AfterScore;
		// seq holds only the total wait and the closing step; each child panel runs its own
		// sequence from the delay it was given.
		seq.AppendInterval(delay);
		if (needExp)
		{
			// List_RectNeedUp and List_GoalPosY are paired by index, and every rect moves at the
			// same time.
			seq.Append(List_RectNeedUp[0].DOLocalMoveY(List_GoalPosY[0], Duration_MainUp));
			for (int i = 1; i < List_RectNeedUp.Count; i++)
			{
				seq.Join(List_RectNeedUp[i].DOLocalMoveY(List_GoalPosY[i], Duration_MainUp));
			}
			seq.AppendCallback(() =>
			{
				Summary_Exp.Display(TotalScore);
			});
		}
		else
		{
			seq.AppendCallback(() =>
			{
				Btn_Confirm.gameObject.SetActive(true);
			});
		}
	}

	public void UnlockDisplay()
	{
		if (tweener_Unlock != null && tweener_Unlock.IsActive())
		{
			tweener_Unlock.Kill();
		}
		// Restarting kills a running slide first, so the main rect always ends at an x of -346.
		tweener_Unlock = Rect_Main.DOAnchorPosX(-346, Duration_MainLeft).SetEase(Ease.InCubic);
	}

	public void CheckAch_AllGame()
	{
		// Each achievement is granted only when its counter is zero and it is not already
		// unlocked.
		if (DerivativeNum == 0 && !AchivementManager.instance.IsAchUnlock("ACH_NoDerivative"))
		{
			AchivementManager.instance.UnlockAch("ACH_NoDerivative");
		}
		if (TimeExplodeNum == 0 && !AchivementManager.instance.IsAchUnlock("ACH_NeverExplode"))
		{
			AchivementManager.instance.UnlockAch("ACH_NeverExplode");
		}
	}

	public void CheckAch_Pass()
	{
		if (!IsPassed)
		{
			return;
		}
		string total_path = SaveManager._instance.ArchiveSavePath;

		//预言任务通关
		AchivementManager.instance.UnlockAch("ACH_Pass");
		if (isPredict)
		{
			AchivementManager.instance.UnlockAch("ACH_ForeseePass");
		}
		//20分钟通关
		if (GameTime <= 20 * 60)
		{
			AchivementManager.instance.UnlockAch("ACH_20MIN");
		}
		//30分钟通关
		if (GameTime <= 30 * 60)
		{
			AchivementManager.instance.UnlockAch("ACH_30MIN");
		}
		//只有白色吊坠
		if (!AchivementManager.instance.IsAchUnlock("ACH_OnlyWhitePendant"))
		{
			Class_PendantManagerSave pendantManagerSave = ES3.Load<Class_PendantManagerSave>("PendantManager", total_path);
			// A run that ends with no pendants counts as having only level-1 pendants.
			if (pendantManagerSave.allPendant.Count == 0 || pendantManagerSave.allPendant.All(p => p.Level == 1))
			{
				AchivementManager.instance.UnlockAch("ACH_OnlyWhitePendant");
			}
		}
		//高难度通关
		if (AchivementManager.instance.IsAchUnlock("ACH_PassDiff5") && AchivementManager.instance.IsAchUnlock("ACH_PassMax"))
		{
			return;
		}
		// Best passed difficulty for three characters, or -1 if a character has never passed. The
		// tests are strict, so all three need at least 6 for the first achievement and 14 for the
		// second.
		int value1 = -1;
		if (ES3.KeyExists("PassMaxDifficulty-StrongGrow", total_path))
		{
			value1 = ES3.Load<int>("PassMaxDifficulty-StrongGrow", total_path);
		}
		int value2 = -1;
		if (ES3.KeyExists("PassMaxDifficulty-Animal", total_path))
		{
			value2 = ES3.Load<int>("PassMaxDifficulty-Animal", total_path);
		}
		int value3 = -1;
		if (ES3.KeyExists("PassMaxDifficulty-Blood", total_path))
		{
			value3 = ES3.Load<int>("PassMaxDifficulty-Blood", total_path);
		}
		//大于5
		if (value1 > 5 && value2 > 5 && value3 > 5)
		{
			AchivementManager.instance.UnlockAch("ACH_PassDiff5");
		}
		//大于13
		if (value1 > 13 && value2 > 13 && value3 > 13)
		{
			AchivementManager.instance.UnlockAch("ACH_PassMax");
		}
	}

	public float doubleClickThreshold = 0.3f;
	private float lastClickTime = -1f;
	private bool hasComplete;

	private void Update()
	{
		if (Input.GetMouseButtonDown(0))
		{
			// Two clicks within doubleClickThreshold seconds skip the animations. Resetting to -1
			// means a third quick click starts a new pair instead of firing again.
			if (Time.time - lastClickTime <= doubleClickThreshold)
			{
				CompleteAni();
				lastClickTime = -1f;
			}
			else
			{
				lastClickTime = Time.time;
			}
		}
	}

	[Button("设置向上推动后的位置")]
	public void SetList_GoalPosY()
	{
		// Editor button that records each rect's current local Y as its goal, rebuilding the list
		// in step with List_RectNeedUp.
		List_GoalPosY = new List<float>();
		for (int i = 0;i < List_RectNeedUp.Count; i++)
		{
			List_GoalPosY.Add(List_RectNeedUp[i].localPosition.y);
		}
	}
}
