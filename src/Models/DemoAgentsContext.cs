/*
 * Entity Framework Core context for the PostgreSQL database behind agents, agent types, products
 * and product sales. OnModelCreating maps each entity to its snake_case table and columns and
 * names its key and foreign-key constraints. Only agents and agent types have DbSets: sales are
 * reached through Agent.ProductSales and products through ProductSale.Product. Each window and
 * test opens its own short-lived context, so every query sees what earlier contexts saved.
 */
using System;
using System.Collections.Generic;
using Microsoft.EntityFrameworkCore;

namespace valnoto.Models;

public partial class DemoAgentsContext : DbContext
{
    /// <summary>
    /// With no options passed in, the connection comes only from OnConfiguring below.
    /// </summary>
    public DemoAgentsContext()
    {
    }

    public virtual DbSet<Agent> Agents { get; set; }

    public virtual DbSet<AgentType> AgentTypes { get; set; }

    /// <summary>
    /// The connection string is fixed here, so the app and the tests always work on the same
    /// database; it cannot be changed without editing this line.
    /// </summary>
    protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        => optionsBuilder.UseNpgsql("Host=localhost;Database=demo_agents;Username=postgres;Password=postgres");

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        // Each property is mapped to its column by name, so a renamed column must be changed here
        // as well.
        modelBuilder.Entity<Agent>(entity =>
        {
            // HasName names the primary-key constraint; it does not change how rows are keyed.
            entity.HasKey(e => e.Id).HasName("agent_pkey");

            entity.ToTable("agent");

            entity.Property(e => e.Id).HasColumnName("id");
            entity.Property(e => e.Address).HasColumnName("address");
            entity.Property(e => e.AgentTypeId).HasColumnName("agent_type_id");
            entity.Property(e => e.DirectorName).HasColumnName("director_name");
            entity.Property(e => e.Email).HasColumnName("email");
            entity.Property(e => e.Inn).HasColumnName("inn");
            entity.Property(e => e.Kpp).HasColumnName("kpp");
            entity.Property(e => e.Logo).HasColumnName("logo");
            entity.Property(e => e.Phone).HasColumnName("phone");
            entity.Property(e => e.Priority).HasColumnName("priority");
            entity.Property(e => e.Title).HasColumnName("title");

            // WithMany() has no argument because AgentType has no collection of agents. With
            // ClientSetNull, EF Core acts only on dependents it has loaded and leaves the rest to
            // the database constraint.
            entity.HasOne(d => d.AgentType).WithMany()
                .HasForeignKey(d => d.AgentTypeId)
                .OnDelete(DeleteBehavior.ClientSetNull)
                .HasConstraintName("agent_agent_type_id_fkey");
        });

        modelBuilder.Entity<AgentType>(entity =>
        {
            entity.HasKey(e => e.Id).HasName("agent_type_pkey");

            entity.ToTable("agent_type");

            entity.Property(e => e.Id).HasColumnName("id");
            entity.Property(e => e.Title).HasColumnName("title");
        });

        // Only Id and MinCostForAgent are mapped for products.
        modelBuilder.Entity<Product>(entity =>
        {
            entity.HasKey(e => e.Id).HasName("product_pkey");

            entity.ToTable("product");

            entity.Property(e => e.Id).HasColumnName("id");
            // Precision 10 with scale 2 allows up to 8 digits before the point and 2 after it,
            // e.g. 12345678.90.
            entity.Property(e => e.MinCostForAgent)
                .HasPrecision(10, 2)
                .HasColumnName("min_cost_for_agent");
        });

        modelBuilder.Entity<ProductSale>(entity =>
        {
            entity.HasKey(e => e.Id).HasName("product_sale_pkey");

            entity.ToTable("product_sale");

            entity.Property(e => e.Id).HasColumnName("id");
            entity.Property(e => e.AgentId).HasColumnName("agent_id");
            entity.Property(e => e.ProductCount).HasColumnName("product_count");
            entity.Property(e => e.ProductId).HasColumnName("product_id");
            entity.Property(e => e.SaleDate).HasColumnName("sale_date");

            // ProductSale has no navigation back to its agent; the link exists only through
            // AgentId and Agent.ProductSales.
            entity.HasOne<Agent>().WithMany(p => p.ProductSales)
                .HasForeignKey(d => d.AgentId)
                .OnDelete(DeleteBehavior.ClientSetNull)
                .HasConstraintName("product_sale_agent_id_fkey");

            // Sales load their product through this navigation; Product has no collection of its
            // sales.
            entity.HasOne(d => d.Product).WithMany()
                .HasForeignKey(d => d.ProductId)
                .OnDelete(DeleteBehavior.ClientSetNull)
                .HasConstraintName("product_sale_product_id_fkey");
        });
    }
}
