// Stand-in for Unity IAP's UnityEngine.Purchasing.IExtensionProvider: no store extensions.
namespace UnityEngine.Purchasing
{
    public interface IExtensionProvider
    {
    }
}
