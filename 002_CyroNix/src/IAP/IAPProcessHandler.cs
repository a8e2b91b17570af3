/*
 * Maps a purchased product ID to a zero-based index and reports it with NoError. Each ID is
 * compared against the first custom-description value of the IAPProduct members STO10001 to
 * STO10006, checked in order.
 */
using System;
using CyroNix.Utility;

namespace CyroNix.IAP
{
    public class IAPProcessHandler
    {
        public IAPProcessHandler()
        {
        }

        public void ProcessPurchase(string productID, Action<ApplicationErrorCode, int> IAPCallback)
        {
            // Example: an ID equal to STO10003's Value1 yields index 2. An ID that matches none of
            // the six, including null, never invokes the callback, so the caller gets no reply.
            if (productID == EnumHelper.GetCustomDescription(IAPProduct.STO10001).Value1)
            {
                IAPCallback(ApplicationErrorCode.NoError, 0);
            }
            else if (productID == EnumHelper.GetCustomDescription(IAPProduct.STO10002).Value1)
            {
                IAPCallback(ApplicationErrorCode.NoError, 1);
            }
            else if (productID == EnumHelper.GetCustomDescription(IAPProduct.STO10003).Value1)
            {
                IAPCallback(ApplicationErrorCode.NoError, 2);
            }
            else if (productID == EnumHelper.GetCustomDescription(IAPProduct.STO10004).Value1)
            {
                IAPCallback(ApplicationErrorCode.NoError, 3);
            }
            else if (productID == EnumHelper.GetCustomDescription(IAPProduct.STO10005).Value1)
            {
                IAPCallback(ApplicationErrorCode.NoError, 4);
            }
            else if (productID == EnumHelper.GetCustomDescription(IAPProduct.STO10006).Value1)
            {
                IAPCallback(ApplicationErrorCode.NoError, 5);
            }
        }
    }
}
