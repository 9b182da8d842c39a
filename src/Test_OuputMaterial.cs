/*
 * Its Update is empty, so the component does nothing.
 */
using UnityEngine;

public class Test_OuputMaterial : MonoBehaviour
{
    private void Update()
    {

    }
}
