/*
 * Writes the given text into the label and moves this object to the given local position in one
 * call.
 */
using DG.Tweening;
using NaughtyAttributes;
using TMPro;
using UnityEngine;

public class Difficulty_Scroll : MonoBehaviour
{
    public TextMeshProUGUI Text;

    public void Init(string text, Vector3 pos)
    {
        Text.text = text;
        transform.localPosition = pos;
    }
}
