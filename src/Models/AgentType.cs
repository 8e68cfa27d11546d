/*
 * Entity for an agent type row: its id and title.
 */
using System;
using System.Collections.Generic;

namespace valnoto.Models;

public partial class AgentType
{
    public int Id { get; set; }

    public string Title { get; set; } = null!;
}
