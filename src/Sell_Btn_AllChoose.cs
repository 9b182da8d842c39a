/*
 * Toggles select-all for the bag through SellManager.AllChoose and shows the full or partial
 * checkmark. ChooseCount counts down the chosen cards after a select-all; each ChangeToSomeState
 * call decrements it and clears both marks at zero.
 */
using FMODUnity;
using UnityEngine;
using UnityEngine.EventSystems;

public class Sell_Btn_AllChoose : MonoBehaviour
{
	public GameObject AllChoose;
	public GameObject SomeChoose;
	public bool IsAllChoose = false;
	private int ChooseCount = 0;
	public void OnClick()
	{
		RuntimeManager.PlayOneShot("event:/SellPage/SellPage_Toggle_Choose_Click");
		IsAllChoose = !IsAllChoose;
		SellManager.instance.AllChoose(IsAllChoose);
		AllChoose.SetActive(IsAllChoose);
		SomeChoose.SetActive(false);
		// Starts the count at the bag size so single deselections can count down from it.
		if (IsAllChoose) ChooseCount = SellManager.instance.BagCards.Count;
		else ChooseCount = 0;
	}
	public void SetAllChooseFalse()
	{
		AllChoose.SetActive(false);
		SomeChoose.SetActive(false);
	}
	public void ChangeToSomeState()
	{
		IsAllChoose = false;
		AllChoose.SetActive(false);
		SomeChoose.SetActive(true);
		ChooseCount--;
		if (ChooseCount <= 0) SetAllChooseFalse();
	}
}
