/*
 * Records a tip amount for an order; false when it cannot.
 */
using System;

namespace Plugin.App.Interfaces
{
    public interface ITipsService
    {
        bool AddTipsInfo(Guid orderId, decimal tips);
    }
}
