/*
 * Inspector button that logs EffectHandle.CheckIf for the IF condition against info at coordinate
 * zero.
 */
using NaughtyAttributes;
using UnityEngine;

public class Test_CheckIf : MonoBehaviour
{
    public string IF;
    public CardInfo info;

    [Button("Test", EButtonEnableMode.Always)]
    public void Test()
    {
        Debug.Log(EffectHandle.CheckIf(IF, info, Vector2Int.zero));
    }
}
