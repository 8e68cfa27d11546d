/*
 * Entity for one sale: the agent, the product, the sale date and how many items were sold.
 */
using System;
using System.Collections.Generic;

namespace valnoto.Models;

public partial class ProductSale
{
    public int Id { get; set; }

    public int AgentId { get; set; }

    public int ProductId { get; set; }

    public DateOnly SaleDate { get; set; }

    public int ProductCount { get; set; }

    public virtual Product Product { get; set; } = null!;
}
