/*
 * Entity for a product row; only its id and minimum cost for an agent are mapped.
 */
using System;
using System.Collections.Generic;

namespace valnoto.Models;

public partial class Product
{
    public int Id { get; set; }

    public decimal MinCostForAgent { get; set; }
}
