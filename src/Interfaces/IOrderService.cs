/*
 * Reads a value stored on an order under a key as type T.
 */
using System;

namespace Plugin.App.Interfaces
{
    public interface IOrderService
    {
        T GetExternalData<T>(Guid orderId, string key);
    }
}
