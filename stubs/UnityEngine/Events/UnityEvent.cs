// Stand-in for Unity's UnityEngine.Events.UnityEvent: listeners added in code, invoked in order.
namespace UnityEngine.Events
{
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call)
        {
            Add(call);
        }

        public void RemoveListener(UnityAction call)
        {
            Remove(call);
        }

        public void Invoke()
        {
            foreach (var listener in Snapshot())
            {
                ((UnityAction)listener)();
            }
        }
    }
}
