// Stand-in for Unity IAP's UnityEngine.Purchasing.Security.CrossPlatformValidator: there is no key
// (the tangles hold none) and no signature check, so Validate always throws.
namespace UnityEngine.Purchasing.Security
{
    public class CrossPlatformValidator
    {
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId)
        {
        }

        public IPurchaseReceipt[] Validate(string unityIAPReceipt)
        {
            throw new IAPSecurityException("The receipt cannot be validated: no key");
        }
    }
}
