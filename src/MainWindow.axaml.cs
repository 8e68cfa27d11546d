/*
 * Main window that lists agents from the database with sorting, type filtering, text search and
 * paging by ten. LoadData projects each agent and its product sales into an AgentPresenter
 * snapshot, and DisplayAgents re-runs that query on every refresh. It then applies the four combo
 * boxes and the search box, fills the agents collection and resets to the first page.
 * UpdateListBox shows one page at a time from that collection, and the Back and Next buttons move
 * between pages. The add, edit and priority dialogs are shown modally, and the list is rebuilt
 * after each one closes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Avalonia.Controls;
using Avalonia.Interactivity;
using valnoto.Models;
using Avalonia.Media.Imaging;
using Microsoft.EntityFrameworkCore;

// ReSharper disable InconsistentNaming

namespace valnoto;

public partial class MainWindow : Window
{
    private ObservableCollection<AgentPresenter> agents = [];
    private int currentPage = 1;
    /// <summary>
    /// Full unfiltered snapshot from the last LoadData call, replaced on every DisplayAgents.
    /// </summary>
    private List<AgentPresenter> dataSourceAgents;

    private const int ItemsPerPage = 10;

    public MainWindow()
    {
        InitializeComponent();
        // The combo boxes are reset to their neutral first entries before the list is filled, so
        // the list starts unsorted and unfiltered.
        LoadData();
        TitleAgentSortComboBox.SelectedIndex = 0;
        SaleSortComboBox.SelectedIndex = 0;
        PrioritySortCombobox.SelectedIndex = 0;
        TypeAgentSortCombobox.SelectedIndex = 0;
        DisplayAgents();
    }
    
    
    private void LoadData()
    {
        using var ctx = new DemoAgentsContext();
        // The projection runs inside the query, so aggregates are computed per agent; agents with
        // no sales get year 0 and "0%".
        dataSourceAgents = ctx.Agents
            .Include(a => a.ProductSales)
            .ThenInclude(ps => ps.Product)
            .Select(agent => new AgentPresenter
            {
                Id = agent.Id,
                Title = agent.Title,
                Phone = "+" + agent.Phone,
                AgentType = agent.AgentType.Title,
                Priority = agent.Priority,
                SalesYear = agent.ProductSales.Any() ? agent.ProductSales.Max(ps => ps.SaleDate.Year) : 0,
                SalesQuantity = agent.ProductSales
                    .Sum(ps => ps.ProductCount * (int)ps.Product.MinCostForAgent),
                CountSales = agent.ProductSales.Sum(ps => ps.ProductCount),
                Sale = agent.ProductSales.Any() ? CalculateSale(agent.ProductSales.Sum(ps => ps.Product.MinCostForAgent * ps.ProductCount)) + "%": "0%",
                Logo = agent.Logo
            }).ToList();
    }

    public void DisplayAgents()
    {
        // Each refresh re-queries the database, so edits made in dialogs show up here.
        LoadData();
        var displayAgents = dataSourceAgents;
        agents.Clear();

        // Each active sort replaces the previous ordering rather than adding a secondary key.
        // Because LINQ ordering is stable, earlier sorts only decide the order among equal values
        // of a later one.
        switch (TitleAgentSortComboBox.SelectedIndex)
        {
            case 0:
                break;
            case 1:
                displayAgents = displayAgents.OrderBy(a => a.Title).ToList();
                break;
            case 2:
                displayAgents = displayAgents.OrderByDescending(a => a.Title).ToList();
                break;
        }

        switch (SaleSortComboBox.SelectedIndex)
        {
            case 0:
                break;
            case 1:
                displayAgents = displayAgents.OrderByDescending(a => int.Parse(a.Sale.Replace("%", ""))).ToList();
                break;
            case 2:
                displayAgents = displayAgents.OrderBy(a => int.Parse(a.Sale.Replace("%", ""))).ToList();
                break;
        }

        switch (PrioritySortCombobox.SelectedIndex)
        {
            case 0:
                break;
            case 1:
                displayAgents = displayAgents.OrderByDescending(a => a.Priority).ToList();
                break;
            case 2:
                displayAgents = displayAgents.OrderBy(a => a.Priority).ToList();
                break;
        }

        // Index 0 keeps all types; indexes 1 to 6 keep only agents whose type title equals the
        // listed string exactly.
        switch (TypeAgentSortCombobox.SelectedIndex)
        {
            case 0:
                break;
            case 1:
                displayAgents = displayAgents.Where(a => a.AgentType == "ООО").ToList();
                break;
            case 2:
                displayAgents = displayAgents.Where(a => a.AgentType == "МФО").ToList();
                break;
            case 3:
                displayAgents = displayAgents.Where(a => a.AgentType == "ЗАО").ToList();
                break;
            case 4:
                displayAgents = displayAgents.Where(a => a.AgentType == "МКК").ToList();
                break;
            case 5:
                displayAgents = displayAgents.Where(a => a.AgentType == "ПАО").ToList();
                break;
            case 6:
                displayAgents = displayAgents.Where(a => a.AgentType == "ОАО").ToList();
                break;
        }

        if (!string.IsNullOrEmpty(SearchTextBox.Text))
        {
            var search = SearchTextBox.Text;
            displayAgents = displayAgents.Where(a => IsContains(a.Title, a.Phone, search)).ToList();
        }

        foreach (var agent in displayAgents)
        {
            agents.Add(agent);
        }

        // Any change of filter or sort returns to the first page, whose index is zero.
        currentPage = 0;
        UpdateListBox();
    }


    public void UpdateListBox()
    {
        // Paging is zero-based. With 23 agents and page index 2, it skips 20 and takes 3, and the
        // label reads "3 / 3".
        var itemsOnCurrentPage = agents.Skip(currentPage * ItemsPerPage).Take(ItemsPerPage).ToList();
        AgentListBox.ItemsSource = itemsOnCurrentPage;
        CountAgentsTextBlock.Text = $"{currentPage + 1} / {Math.Ceiling(agents.Count / (double)ItemsPerPage)}";
        BackButton.IsEnabled = currentPage > 0;
        // Next is enabled only while items remain past this page. At page index 2 with 23 agents,
        // 30 < 23 is false, so Next is disabled.
        NextButton.IsEnabled = (currentPage + 1) * ItemsPerPage < agents.Count;
    }

    public void Back_OnClick(object? sender, RoutedEventArgs e)
    {
        if (currentPage > 0)
        {
            currentPage--;
            UpdateListBox();
        }
    }

    public void Next_OnClick(object? sender, RoutedEventArgs e)
    {
        if ((currentPage + 1) * ItemsPerPage < agents.Count)
        {
            currentPage++;
            UpdateListBox();
        }
    }

    /// <summary>
    /// Title and phone are joined before the case-insensitive match, so a search can also match
    /// text that spans the end of the title and the start of the phone.
    /// </summary>
    public bool IsContains(string title, string phone, string search)
    {
        var contains = (title + phone).ToLower();
        search = search.ToLower();

        return contains.Contains(search);
    }

    /// <summary>
    /// Maps a total sales value to a discount tier, with lower bounds inclusive. For example, 60000
    /// falls in 50000–150000 and yields 10, and anything from 500000 up yields 25.
    /// </summary>
    private static int CalculateSale(decimal totalSales)
    {
        if (totalSales < 10000)
            return 0;
        if (totalSales >= 10000 && totalSales < 50000)
            return 5;
        if (totalSales >= 50000 && totalSales < 150000)
            return 10;
        if (totalSales >= 150000 && totalSales < 500000)
            return 20;
        return 25;
    }

    public void SearchTextBox_OnTextChanging(object? sender, RoutedEventArgs e)
    {
        DisplayAgents();
    }

    public void TitleAgentSortComboBox_OnSelectionChanged(object? sender, RoutedEventArgs e)
    {
        DisplayAgents();
    }

    public void SaleSortComboBox_OnSelectionChanged(object? sender, RoutedEventArgs e)
    {
        DisplayAgents();
    }

    public void PrioritySortCombobox_OnSelectionChanged(object? sender, RoutedEventArgs e)
    {
        DisplayAgents();
    }

    public void TypeAgentSortCombobox_OnSelectionChanged(object? sender, RoutedEventArgs e)
    {
        DisplayAgents();
    }

    public async void AddAgent_OnClick(object? sender, RoutedEventArgs e)
    {
        var addAgentWindow = new AddAgentWindow();
        await addAgentWindow.ShowDialog(this);
        DisplayAgents();
    }

    private async void EditMenuItem_OnClick(object? sender, RoutedEventArgs e)
    {
        // The context lives until the method returns, after the dialog closes, so the agent passed
        // to the edit window is still tracked by it.
        using var ctx = new DemoAgentsContext();
        // With no selected item, no dialog opens and the list is simply refreshed.
        if (AgentListBox.SelectedItem is AgentPresenter selectedAgentPresenter)
        {
            var agent = ctx.Agents.FirstOrDefault(a => a.Id == selectedAgentPresenter.Id);
            var editAgentWindow = new EditAgentWindow(agent);
            await editAgentWindow.ShowDialog<Agent?>(this);
        }

        DisplayAgents();
    }
    
    private async void PriorityMenuItem_OnClick(object? sender, RoutedEventArgs e)
    {
        if (AgentListBox.SelectedItem is AgentPresenter selectedAgentPresenter)
        {
            // Only the id is passed to the priority window.
            var priorityWindow = new PriorityWindow(selectedAgentPresenter.Id);
            await priorityWindow.ShowDialog(this);
        }

        DisplayAgents();
    }

    /// <summary>
    /// Display model that extends the entity with values computed in LoadData. AgentType here is
    /// the type's title string, not the related entity.
    /// </summary>
    public class AgentPresenter : Agent
    {
        public int SalesYear { get; set; }

        public int? SalesQuantity { get; set; }
        public string Sale { get; set; }

        public string AgentType { get; set; }

        public int CountSales { get; set; }

        /// <summary>
        /// The logo is loaded from disk on every read, relative to the application's base
        /// directory.
        /// </summary>
        public Bitmap? Image
        {
            get
            {
                try
                {
                    var path = System.IO.Path.Combine(AppContext.BaseDirectory, this.Logo);
                    return new Bitmap(path);
                }
                catch
                {
                    return null;
                }
            }
        }
    }
}
