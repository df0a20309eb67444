// Stand-in for Daikon Forge GUI's tweens (dfTweenGroup, dfTweenFloat): components that can be
// played and stopped; nothing is animated.
using UnityEngine;

public class dfTweenGroup : MonoBehaviour
{
    public void Play()
    {
    }

    public void Stop()
    {
    }
}

public class dfTweenFloat : MonoBehaviour
{
    public void Play()
    {
    }

    public void Stop()
    {
    }
}
