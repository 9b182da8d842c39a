/*
 * Shows a run's income split into a quota bar and a profit bar, then pops in a pair of labels with
 * the two amounts. Init collapses both bars to zero width and scales the frame and all four labels
 * to zero. Display then builds one DOTween sequence: an optional wait, the frame scaling up with a
 * one-shot sound, both bars growing together, and finally the chosen label pair scaling up.
 * CompleteAni jumps a running sequence straight to its end state.
 */
using Common;
using DG.Tweening;
using FMODUnity;
using NaughtyAttributes;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;

public class Summary_Income : MonoBehaviour
{
	public Transform Frame;
	public RectTransform KPIRect;
	public RectTransform ProfitRect;
	public GameObject Text_KPILeft;
	public GameObject Text_KPIRight;
	public GameObject Text_ProfitLeft;
	public GameObject Text_ProfitRight;
	public TextMeshProUGUI TMP_KPILeft;
	public TextMeshProUGUI TMP_KPIRight;
	public TextMeshProUGUI TMP_ProfitLeft;
	public TextMeshProUGUI TMP_ProfitRight;
	/// <summary>
	/// Shared width of the two bars; Display always splits it so that kpiWidth plus profitWidth
	/// equals this value.
	/// </summary>
	public float TotalRectWidth;
	public float Duration_Frame;
	public float Duration_Slider;
	public float Duration_Text;
	public string KPIFormat;
	public string ProfitFormat;
	public LocalizedString LocalizedKPIFormat;
	public LocalizedString LocalizedProfitFormat;
	/// <summary>
	/// The only running sequence. Display kills an active one before building a new one, so a
	/// second call restarts the animation instead of layering two.
	/// </summary>
	private Sequence seq;
	public int Test_Income;
	public int Test_KPI;

	private void Start() { }

	/// <summary>
	/// Does nothing when no sequence is active, for example before Display or after the sequence
	/// has finished.
	/// </summary>
	public void CompleteAni()
	{
		if (seq != null && seq.IsActive())
		{
			seq.Complete();
		}
	}

	[Button]
	public void Init()
	{
		// Tweens start from the current values, so Init must run before Display for the bars to
		// grow from zero width and the labels to pop from zero scale. Only the width is reset;
		// each bar keeps its height.
		KPIRect.sizeDelta = new Vector2(0f, KPIRect.sizeDelta.y);
		ProfitRect.sizeDelta = new Vector2(0f, ProfitRect.sizeDelta.y);
		Text_KPILeft.transform.localScale = Vector3.zero;
		Text_KPIRight.transform.localScale = Vector3.zero;
		Text_ProfitLeft.transform.localScale = Vector3.zero;
		Text_ProfitRight.transform.localScale = Vector3.zero;
		Frame.localScale = Vector3.zero;
	}

	/// <summary>
	/// Income 10000 with kpi 4000 gives profit 6000, a profit bar of 0.6 of TotalRectWidth and a
	/// quota bar of 0.4; the profit share is held between zero and one, and is zero when income is zero.
	/// </summary>
	public void Display(long income, int kpi, float delay = 0f)
	{
		// The localized formats overwrite any inspector values on every call; string.Format puts
		// the formatted number in place of the {0} slot.
		KPIFormat = LocalizedKPIFormat.GetLocalizedString();
		ProfitFormat = LocalizedProfitFormat.GetLocalizedString();
		long profit = income - kpi;
		// Casting to float avoids integer division. A negative profit clamps to zero, so the
		// profit bar gets no width and the quota bar fills TotalRectWidth.
		float profitWidth = ((income > 0) ? Mathf.Clamp01((float)profit / income) : 0f) * TotalRectWidth;
		float kpiWidth = TotalRectWidth - profitWidth;
		// With income 10000 and kpi 4000, profit 6000 exceeds 4000 and the right-hand pair is
		// used. With income 6000, profit 2000 does not exceed 4000, so the left pair is used; a
		// tie also picks the left pair.
		bool profitAboveKpi = profit > kpi;
		Text_KPILeft.SetActive(!profitAboveKpi);
		Text_KPIRight.SetActive(profitAboveKpi);
		Text_ProfitLeft.SetActive(!profitAboveKpi);
		Text_ProfitRight.SetActive(profitAboveKpi);
		if (seq != null && seq.IsActive())
		{
			seq.Kill();
		}
		seq = DOTween.Sequence();
		seq.AppendInterval(delay);
		seq.Append(Frame.DOScale(Vector3.one, Duration_Frame).SetEase(Ease.OutBack));
		seq.JoinCallback(delegate
			{
				RuntimeManager.PlayOneShot("event:/Summary/Outline");
			}
		);
		seq.Append(KPIRect.DOSizeDelta(new Vector2(kpiWidth, KPIRect.sizeDelta.y), Duration_Slider));
		seq.Join(ProfitRect.DOSizeDelta(new Vector2(profitWidth, ProfitRect.sizeDelta.y), Duration_Slider));
		// Only the visible pair gets its text and a scale tween; the hidden pair stays inactive at
		// the zero scale set by Init.
		if (!profitAboveKpi)
		{
			TMP_KPILeft.text = string.Format(KPIFormat, CommonFunc.FormatNumber(kpi));
			TMP_ProfitLeft.text = string.Format(ProfitFormat, CommonFunc.FormatNumber(profit));
			seq.Append(Text_KPILeft.transform.DOScale(Vector3.one, Duration_Text).SetEase(Ease.OutBack));
			seq.Join(Text_ProfitLeft.transform.DOScale(Vector3.one, Duration_Text).SetEase(Ease.OutBack));
		}
		else
		{
			TMP_KPIRight.text = string.Format(KPIFormat, CommonFunc.FormatNumber(kpi));
			TMP_ProfitRight.text = string.Format(ProfitFormat, CommonFunc.FormatNumber(profit));
			seq.Append(Text_KPIRight.transform.DOScale(Vector3.one, Duration_Text).SetEase(Ease.OutBack));
			seq.Join(Text_ProfitRight.transform.DOScale(Vector3.one, Duration_Text).SetEase(Ease.OutBack));
		}
	}

	[Button]
	public void Test()
	{
		// Inspector button that replays the animation with the Test_Income and Test_KPI fields.
		Display(Test_Income, Test_KPI);
	}
}
