/*
 * Entity for one agent row, mapped to the agent table by DemoAgentsContext, with navigations to
 * its type and to the sales that name it.
 */
using System;
using System.Collections.Generic;

namespace valnoto.Models;

public partial class Agent
{
    public int Id { get; set; }

    public string Title { get; set; } = null!;

    public int AgentTypeId { get; set; }

    public string? Address { get; set; }

    public string? Inn { get; set; }

    public string? Kpp { get; set; }

    public string? DirectorName { get; set; }

    public string? Phone { get; set; }

    public string? Email { get; set; }

    public string? Logo { get; set; }

    public int Priority { get; set; }

    public virtual AgentType AgentType { get; set; } = null!;

    /// <summary>
    /// Starts as an empty list, so a new agent can take sales before it is saved; SaveChanges then
    /// inserts them with the agent.
    /// </summary>
    public virtual ICollection<ProductSale> ProductSales { get; set; } = new List<ProductSale>();
}
