// Stand-in for Unity's UnityEngine.ParticleSystem: play state, module settings and an emitted count as
// plain values; nothing is simulated or drawn.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        private float startSize = 1f;
        private bool emissionEnabled = true;

        public bool isPlaying { get; private set; }
        public int particleCount { get; private set; }
        public MainModule main { get { return new MainModule(this); } }
        public EmissionModule emission { get { return new EmissionModule(this); } }

        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        public void Clear() { particleCount = 0; }
        public void Emit(int count) { particleCount += count; }
        public void Emit(EmitParams emitParams, int count) { particleCount += count; }

        // The modules are views: setting a value through a copy changes the system, as in Unity.
        public struct MainModule
        {
            private readonly ParticleSystem system;

            internal MainModule(ParticleSystem system) { this.system = system; }

            public float startSize
            {
                get { return system.startSize; }
                set { system.startSize = value; }
            }
        }

        public struct EmissionModule
        {
            private readonly ParticleSystem system;

            internal EmissionModule(ParticleSystem system) { this.system = system; }

            public bool enabled
            {
                get { return system.emissionEnabled; }
                set { system.emissionEnabled = value; }
            }
        }

        public struct EmitParams
        {
            public Vector3 position { get; set; }
            public Vector3 velocity { get; set; }
            public bool applyShapeToPosition { get; set; }
        }
    }
}
