/*
 * Keeps a money display attached to the scene object that belongs to the current UI state
 * ("Normal", "Shop" or "Map"), as listed in MoneyList. Each frame, Update copies any movement of
 * that object onto the display. Once the object is still and a move is pending, Update applies a
 * state change queued by the MoneyStateChange event: it switches to the new record's object and
 * places the display at that object's position plus Offset. A RectTransform size change sets a
 * flag, so the next settled frame reapplies the current record's colour, sprite and anchored
 * position through BackNowState.
 */
using System.Collections.Generic;
using DG.Tweening;
using Manager;
using NaughtyAttributes;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Disp_Money_ChangeState : MonoBehaviour
{
    [Header("设置")]
    public Image MoneyBg;

    public TextMeshProUGUI TMP_Num;
    [Dropdown("stateList")]
    public string RecordStateName;
    public Transform RecordFollowedItem;

    [Header("切换")]
    [Tooltip("0:土地界面  1:商店  2:地图")]
    [ReadOnly]
    public string NowStateName;
    
    [ReadOnly]
    public string _nextStateName = "";
    [ReadOnly]
    public Transform _nowFollowedItem;
    [ReadOnly]
    public Vector3 _lastPos;
    string[] stateList = { "Normal", "Shop", "Map" };
    public List<MoneyObjInfo> MoneyList = new List<MoneyObjInfo>();
    private void Awake()
    {
        NowStateName = "Map";
        // The display starts in "Map", so MoneyList must hold a record whose StateName is "Map"
        // before Awake runs.
        _nowFollowedItem = MoneyList.Find(x => x.StateName == NowStateName).FollowedItem;
        _lastPos = _nowFollowedItem.position;
    }

    private void Start()
    {
        EventManager.AddListener<MoneyStateChange>(ChangeState);
        hasChangeResolution = false;
    }

    private void OnDestroy()
    {
        EventManager.RemoveListener<MoneyStateChange>(ChangeState);
    }

    public void ChangeState(MoneyStateChange evt)
    {
        // Index 0 only queues the state and does not set _isMove, so a switch to "Normal" waits
        // until the followed object moves and stops. Index 2 forces the switch only when leaving
        // "Normal".
        switch (evt.index)
        {
            case 0:
                this._nextStateName = stateList[0];
                    break;
            case 1:
                this._nextStateName = stateList[1];
                this._isMove = true;
                break;
            case 2:
                this._nextStateName = stateList[2];
                if (NowStateName == stateList[0])
                {
                    this._isMove = true;
                }
                break;
            default:
                break;
        }
    }

    bool _isMove;
    bool hasChangeResolution;
    void Update()
    {
        // While the followed object moves, the display shifts by the same delta and any state
        // switch is postponed. For example, a move from (0,0) to (3,1) shifts the display by
        // (3,1).
        if(_nowFollowedItem.position != _lastPos)
        {
            _isMove = true;
            Vector3 change = _nowFollowedItem.position - _lastPos;
            transform.position = transform.position + change;
            _lastPos = _nowFollowedItem.position;
            return;
        }

        if(_isMove)
        {
            _isMove = false;
            var record = MoneyList.Find(x => x.StateName == NowStateName);

            if(hasChangeResolution)
            {
                Debug.Log("1123");
                BackNowState();
                hasChangeResolution = false;
            }

            // An empty string means no state change is queued.
            if (_nextStateName != "")
            {
                NowStateName = _nextStateName;
                _nextStateName = "";

                record = MoneyList.Find(x => x.StateName == NowStateName);
                _nowFollowedItem = record.FollowedItem;
                _lastPos = _nowFollowedItem.position;
                transform.position = _nowFollowedItem.position + record.Offset;

            }
                
        }
    }

    public void BackNowState()
    {
        foreach(var item in MoneyList)
        {
            var record = item;
            if (record.StateName == NowStateName)
            {
                TMP_Num.color = record.TextColor;
                MoneyBg.sprite = record.BG;
                GetComponent<RectTransform>().anchoredPosition = record.AnchorPos;
                if(NowStateName == stateList[1])
                {
                    // In "Shop", only the vertical position is realigned to the followed item plus
                    // Offset.y. The two-argument Vector3 sets z to 0.
                    transform.position = new Vector3(transform.position.x, record.FollowedItem.position.y + record.Offset.y);
                }
            }
        }
    }

    private void OnRectTransformDimensionsChange()
    {
        hasChangeResolution = true;
    }


}
