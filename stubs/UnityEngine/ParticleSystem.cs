// Stand-in for UnityEngine.ParticleSystem (Unity engine): emits nothing; keeps its settings and
// whether it is playing, with time running on the frame loop while it plays.
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        bool playing;
        bool paused;
        float timeValue;
        float startedAt;

        public float duration = 5f;
        public bool loop = true;
        public bool playOnAwake = true;
        public float startDelay;
        public float startLifetime = 5f;
        public float startSpeed = 5f;
        public float startSize = 1f;
        public float startRotation;
        public Color startColor = Color.white;
        public float emissionRate = 10f;
        public bool enableEmission = true;
        public float playbackSpeed = 1f;
        public float gravityModifier;
        public int maxParticles = 1000;

        // In Unity a particle system always comes with its renderer.
        public new Renderer renderer
        {
            get
            {
                Renderer r = GetComponent<Renderer>();
                return r != null ? r : gameObject.AddComponent<ParticleSystemRenderer>();
            }
        }

        public float time
        {
            get
            {
                if (!playing || paused)
                    return timeValue;
                float t = timeValue + (Time.time - startedAt) * playbackSpeed;
                return loop && duration > 0f ? t % duration : Mathf.Min(t, duration);
            }
            set
            {
                timeValue = value;
                startedAt = Time.time;
            }
        }

        public void Play()
        {
            Play(true);
        }

        public void Play(bool withChildren)
        {
            if (!playing || paused)
            {
                startedAt = Time.time;
                playing = true;
                paused = false;
            }
            if (withChildren)
                ForChildren(p => p.Play(false));
        }

        public void Stop()
        {
            Stop(true);
        }

        public void Stop(bool withChildren)
        {
            playing = false;
            paused = false;
            timeValue = 0f;
            if (withChildren)
                ForChildren(p => p.Stop(false));
        }

        void ForChildren(System.Action<ParticleSystem> action)
        {
            foreach (var p in GetComponentsInChildren<ParticleSystem>(true))
            {
                if (p != this)
                    action(p);
            }
        }
    }
}
