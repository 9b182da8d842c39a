/*
 * Inspector button that calls TestPic on every active Drag_LandItem in the loaded scenes so each
 * one refreshes its picture.
 */
using TMPro;
using UnityEngine;

public class Test_AutoUpdatePic : MonoBehaviour
{
    [NaughtyAttributes.Button("图片更新", NaughtyAttributes.EButtonEnableMode.Always)]
    public void OnClick()
    {
        Drag_LandItem[] items = FindObjectsOfType<Drag_LandItem>();
        foreach (Drag_LandItem item in items)
        {
            item.TestPic();
        }
    }
}
