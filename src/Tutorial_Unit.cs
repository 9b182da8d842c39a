/*
 * Base for tutorial units: a left mouse press clears isWaiting, cutting short the running sequence
 * step's wait.
 */
using UnityEngine;

public class Tutorial_Unit : MonoBehaviour
{

   protected bool isWaiting = false;

    public void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            if (isWaiting)
            {
                isWaiting = false; // 让协程继续执行
            }
        }
    }
}
