// Stand-in for the app store's in-app billing (Google Play billing, an outside service): connected while the device is online (stubs/Device); every purchase answers unpaid; only a test that sets PaidForTest can make one succeed.
using System;

namespace Billing
{
    public static class BillingResponseCode
    {
        public const int OK = 0;
        public const int USER_CANCELED = 1;
        public const int SERVICE_UNAVAILABLE = 2;
        public const int BILLING_UNAVAILABLE = 3;
    }

    public static class StoreBilling
    {
        // Left null by the game and by start/; a test sets it to say which SKUs are paid for.
        public static Func<string, bool> PaidForTest;

        public static bool IsConnected()
        {
            return Phone.IsOnline;
        }

        public static void Purchase(string sku, Action<bool, int> onResult)
        {
            bool paid = PaidForTest != null && PaidForTest(sku);
            int code = paid ? BillingResponseCode.OK : BillingResponseCode.BILLING_UNAVAILABLE;
            UnityEngine.Debug.Log("[Billing] purchase " + sku + (paid ? ": paid" : ": unpaid"));
            onResult(paid, code);
        }
    }
}
