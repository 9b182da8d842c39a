/*
 * Swaps which genre tape is shown: the current tape leaves, and the chosen one is drawn on top and
 * enters after Delay seconds.
 */
using DG.Tweening;
using UnityEngine;

public class Display_Tapes : MonoBehaviour
{
    public Genre_Tape NowTape;
    public Genre_Tape[] Tapes;

    public float Delay;

    public FMODUnity.StudioEventEmitter SFX_TapeLeave;
    public FMODUnity.StudioEventEmitter SFX_TapeEnter;
    public void ChangeToIndex(int index) {
        SFX_TapeLeave.Play();

        NowTape.Leave();
        NowTape = Tapes[index];
        // The last sibling draws above the leaving tape; if index is the current tape, that same
        // tape leaves and then re-enters.
        NowTape.transform.SetAsLastSibling();
        // The callback reads NowTape when it fires, so two changes within Delay both enter the
        // latest tape.
        DOVirtual.DelayedCall(Delay, () =>
        {
            NowTape.Enter();
            SFX_TapeEnter.Play();
        });
    }

    public void Init(int index)
    {
        // Both the previous and the new tape are reset to their start position, with no animation
        // or sound.
        NowTape.InitPos();
        NowTape = Tapes[index];
        NowTape.transform.SetAsLastSibling();
        NowTape.InitPos();
    }

    public void OriginAni() {
        NowTape.Enter();
        SFX_TapeEnter.Play();
    }
}
