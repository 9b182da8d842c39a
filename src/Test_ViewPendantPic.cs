/*
 * One button pairs each sprite with the pendant at the same index and runs that pendant's TestPic.
 */
using UnityEngine;
using System.Collections.Generic;
using NaughtyAttributes;
public class Test_ViewPendantPic : MonoBehaviour
{
    public List<Sprite> Pics;
    public List<Pendant> pendants;
    [Button("全部测试")]
    public void Test()
    {
        // Stops at the shorter list, e.g. 5 sprites and 3 pendants test 3.
        int Min = Pics.Count > pendants.Count ? pendants.Count : Pics.Count;
        for (int i = 0; i < Min; i++)
        {
            this.pendants[i].TestSprite = this.Pics[i];
            this.pendants[i].TestPic();
        }
    }
}
