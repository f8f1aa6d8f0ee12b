// Stand-in for UnityEngine.Purchasing.Security (Unity IAP receipt validation) and the generated store-key classes: no keys, every receipt refused.
using System;

namespace UnityEngine.Purchasing.Security
{
    /// <summary>
    /// Thrown when a receipt does not pass validation.
    /// </summary>
    public class IAPSecurityException : Exception
    {
        public IAPSecurityException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// One purchase found in a validated receipt.
    /// </summary>
    public interface IPurchaseReceipt
    {
        string productID { get; }
        DateTime purchaseDate { get; }
        string transactionID { get; }
    }

    /// <summary>
    /// The receipt validator stand-in: it holds no store keys and refuses every receipt, so no
    /// purchase is ever unlocked through it.
    /// </summary>
    public class CrossPlatformValidator
    {
        private readonly string _appBundleId;

        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId)
        {
            _appBundleId = appBundleId;
        }

        public IPurchaseReceipt[] Validate(string unityIAPReceipt)
        {
            throw new IAPSecurityException("Receipt refused for " + _appBundleId + ": the validator stand-in accepts no receipt.");
        }
    }

    /// <summary>
    /// The generated Google Play key class, an empty shell: it holds no key.
    /// </summary>
    public class GooglePlayTangle
    {
        public static byte[] Data()
        {
            return Array.Empty<byte>();
        }
    }

    /// <summary>
    /// The generated Apple root certificate class, an empty shell: it holds no certificate.
    /// </summary>
    public class AppleTangle
    {
        public static byte[] Data()
        {
            return Array.Empty<byte>();
        }
    }
}
