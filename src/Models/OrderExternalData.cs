/*
 * A request to add or remove one keyed value on an order, published through RxOrderSubject.
 */
using System;
using Plugin.App.Enums;

namespace Plugin.App.Models
{
    public class OrderExternalData
    {
        public Guid OrderId { get; set; }

        public string Key { get; set; }

        public object ExternalData { get; set; }

        public ExternalDataOperation Operation { get; set; }
    }
}
