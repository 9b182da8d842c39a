// Stand-in for MoreMountains Feel's feedback components (MoreMountains.Feedbacks: MMF_Player, MMPositionShaker,
// MMScaleShaker): play and stop are kept; nothing moves or is drawn.
using UnityEngine;

namespace MoreMountains.Feedbacks
{
    // The feedback list is set in the inspector and is not here: a play runs nothing, and the player counts as
    // playing from PlayFeedbacks until StopFeedbacks.
    public class MMF_Player : MonoBehaviour
    {
        public bool IsPlaying { get; protected set; }

        public void PlayFeedbacks()
        {
            IsPlaying = true;
        }

        public void StopFeedbacks()
        {
            IsPlaying = false;
        }
    }

    public abstract class MMShaker : MonoBehaviour
    {
        public void Play() { }
    }

    public class MMPositionShaker : MMShaker
    {
    }

    public class MMScaleShaker : MMShaker
    {
    }
}
