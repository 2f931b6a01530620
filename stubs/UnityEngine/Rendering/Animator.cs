// Stand-in for Unity's UnityEngine.Animator: nothing is animated.
namespace UnityEngine
{
    public class Animator : Behaviour
    {
        public void SetTrigger(string name) { }

        public void Rebind() { }
    }
}
