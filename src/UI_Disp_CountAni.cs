using UnityEngine;

public class UI_Disp_CountAni : MonoBehaviour
{
    private Animator animator;

    void Awake()
    {
        animator = GetComponent<Animator>();
    }

    // Update is called once per frame
    public void Update()
    {
        // Layer 0 only; integer part counts completed loops, fraction is progress.
        Debug.Log(animator.GetCurrentAnimatorStateInfo(0).normalizedTime);
    }
}
