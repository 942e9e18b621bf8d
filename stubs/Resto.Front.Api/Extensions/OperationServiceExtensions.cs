// Stand-in of the iiko Front API: only the members this plug-in calls.
using System;
using System.Linq;
using Resto.Front.Api.Data.Orders;

namespace Resto.Front.Api.Extensions
{
    public static class OperationServiceExtensions
    {
        public static IOrder TryGetOrderById(this IOperationService operationService, Guid orderId)
        {
            return operationService.GetOrders().FirstOrDefault(order => order.Id == orderId);
        }
    }
}
