/*
 * Holds two inspector string arrays with no behaviour.
 */
using UnityEngine;
using Spine.Unity;

public class Test_Memory : MonoBehaviour
{
    public string[] Load;
    public string[] Load2;
}
