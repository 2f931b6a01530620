using System;

namespace DalriVex.FlatArmy2
{
    // A hangar pop-up queued by HangarWindowManager, opened in Index order.
    public interface IHangarWindow
    {
        int Index { get; }
        bool IsNeedShow { get; }
        event Action<IHangarWindow> OnWindowClosed;
        void Open();
        void Check();
    }
}
