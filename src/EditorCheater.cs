/*
 * Takes values typed into input fields and pushes them into the game's managers. It can add a card
 * or pendant by name, open a map event by ID, run effect commands, change money, health and health
 * limit, clear achievements and end the run. Each method reads only its own field and needs no
 * setup call beforehand.
 */
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class EditorCheater : MonoBehaviour
{
    public TMP_InputField Input_Card;
    public TMP_InputField Input_Pendant;
    public TMP_InputField Input_Event;
    public TMP_InputField Input_Effect;
    public TMP_InputField Input_Money;
    public TMP_InputField Input_Health;

    public TMP_InputField Input_HealthLimit;



    public void AddCard()
    {
        CardManager.Instance.AddCard(DataManager.instance.GetCardByName(Input_Card.text, false), -1, true);
    }
    public void AddPendant()
    {
        PendantManager.instance.AddPendant(DataManager.instance.GetPendantByName(Input_Pendant.text));
    }
    public void OpenEvent()
    {
        // Map interaction is switched off before the event page opens.
        MapManager.instance.MapCanInteract = false;
        Class_MapEvent data = DataManager.instance.GetMapEventByID(Input_Event.text, false);
        MapManager.instance.UpdateEventPage(data, true, true);
    }
    public void ExecuteCommand()
    {
        // The effect field may hold several commands separated by '#'; each runs in order with
        // "Editor" as its source.
        foreach (string command in Input_Effect.text.Split("#"))
        {
            int result;
            EffectHandle.ExecuteResult(command, "Editor", out result, null, default(Vector2Int), default(Vector3), null);
        }
    }
    public void AddMoney()
    {
        Manager.MoneyChangeEvent _event = Manager.Events.MoneyChangeEvent;
        // int.Parse throws on empty or non-numeric text, and in that case no money event is
        // broadcast.
        _event.ChangeValue = int.Parse(Input_Money.text);
        _event.SourceCard = null;
        _event.Source = "作弊器！";
        Manager.EventManager.Broadcast(_event);
    }
    public void AddHealth(int num)
    {
        GameFlowManager.instance.ChangeHealth(int.Parse(Input_Health.text), "作弊器", false);
    }
    public void AddHealthLimit(int num)
    {
        GameFlowManager.instance.ChangeHealthLimit(int.Parse(Input_HealthLimit.text), "作弊器", true);
    }

    public void ClearAllAch()
    {
        AchivementManager.instance.AllClear();
    }

    public void GameEnd()
    {
        GameFlowManager.instance.HandleGameEnd();
    }

}
