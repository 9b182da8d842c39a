using System;
using UnityEngine;

/// <summary>
/// 金币显示在某个界面状态下的跟随目标与外观（Disp_Money_ChangeState.MoneyList）。
/// </summary>
[Serializable]
public class MoneyObjInfo
{
    /// <summary>
    /// The class is Serializable, so a list of these can be edited in the Inspector.
    /// </summary>
    public string StateName;        //状态名 Normal / Shop / Map
    public Transform FollowedItem;  //跟随的物体
    public Vector3 Offset;          //相对跟随物体的偏移
    public Vector2 AnchorPos;       //锚点位置
    public Sprite BG;               //背景
    public Color TextColor;         //文字颜色
}
