/*
 * Check the main window's agent list: paging ten to a page, searching, sorting, type filtering and
 * the figures computed from the seeded sales. Page reads the list's current ItemsSource, so each
 * assertion sees the result of the last control change. Sort and filter changes take effect as
 * soon as SelectedIndex or the search text is set.
 */
using System.Linq;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Xunit;

namespace valnoto.Tests;

public class MainWindowTests : TestData
{
    /// <summary>
    /// RunJobs lets queued startup work fill the list before the test reads it.
    /// </summary>
    private static MainWindow Open()
    {
        var window = new MainWindow();
        window.Show();
        Dispatcher.UIThread.RunJobs();
        return window;
    }

    private static string[] Titles(MainWindow window) => Page(window).Select(a => a.Title).ToArray();

    [AvaloniaFact]
    public void Start_lists_ten_agents_with_their_figures_and_logo()
    {
        var window = Open();

        var page = Page(window);
        // 23 agents at 10 per page give pages of 10, 10 and 3, hence "1 / 3".
        Assert.Equal(10, page.Count);
        var first = page.Single(a => a.Title == "Агент 01");
        // Agent 01 sold 9998 + 1 = 9999 items at cost 1, just under 10000, so its discount is 0%.
        // 2021 is the year of its last sale, 2020 + 1.
        Assert.Equal((2021, 9999, 9999, "0%", "+79000000001", "МФО", 1),
            (first.SalesYear, first.SalesQuantity, first.CountSales, first.Sale, first.Phone, first.AgentType,
                first.Priority));
        Assert.NotNull(first.Image);
        // Agent 02's logo path points to a file that does not exist, so no image is loaded.
        Assert.Null(page.Single(a => a.Title == "Агент 02").Image);
        var noSales = page.Single(a => a.Title == "Агент 06");
        // Agent 06 has no sales, so its figures are zero; 6 % 6 = 0 selects the first type, ООО.
        Assert.Equal((0, 0, "0%", "ООО"), (noSales.SalesYear, noSales.CountSales, noSales.Sale, noSales.AgentType));
        var texts = window.GetVisualDescendants().OfType<TextBlock>().Select(t => t.Text).ToList();
        Assert.Contains("+79000000001", texts);
        Assert.Contains("1 / 3", texts);
    }

    [AvaloniaFact]
    public void Next_and_back_turn_pages_of_ten()
    {
        var window = Open();
        // Ascending title sort makes the page contents predictable: 01–10, 11–20, 21–23.
        window.TitleAgentSortComboBox.SelectedIndex = 1;
        Assert.False(window.BackButton.IsEnabled);

        Click(window.NextButton);
        Assert.Equal(Enumerable.Range(11, 10).Select(i => $"Агент {i}"), Titles(window));
        Assert.Equal("2 / 3", window.CountAgentsTextBlock.Text);

        Click(window.NextButton);
        Assert.Equal(["Агент 21", "Агент 22", "Агент 23"], Titles(window));
        Assert.False(window.NextButton.IsEnabled);

        Click(window.BackButton);
        Assert.Equal("2 / 3", window.CountAgentsTextBlock.Text);
    }

    [AvaloniaFact]
    public void Search_matches_title_or_phone_in_any_case()
    {
        var window = Open();

        // Matching ignores case, and "агент 2" matches only 20–23; Order() is there because this
        // test does not check the list order.
        window.SearchTextBox.Text = "аГеНт 2";
        Assert.Equal(["Агент 20", "Агент 21", "Агент 22", "Агент 23"], Titles(window).Order());
        Assert.Equal("1 / 1", window.CountAgentsTextBlock.Text);

        // Only the phone 79000000017 contains "0017"; no title does.
        window.SearchTextBox.Text = "0017";
        Assert.Equal(["Агент 17"], Titles(window));
    }

    [AvaloniaFact]
    public void Sorts_order_by_title_discount_and_priority()
    {
        var window = Open();

        window.TitleAgentSortComboBox.SelectedIndex = 1;
        Assert.Equal("Агент 01", Titles(window)[0]);
        window.TitleAgentSortComboBox.SelectedIndex = 2;
        Assert.Equal("Агент 23", Titles(window)[0]);

        // Discount decides over title: 25% first, then 20%, not the string order of "5%".
        window.SaleSortComboBox.SelectedIndex = 1;
        Assert.Equal(["25%", "20%", "10%", "5%", "0%"], Page(window).Take(5).Select(a => a.Sale));
        window.SaleSortComboBox.SelectedIndex = 2;
        Assert.Equal("0%", Page(window)[0].Sale);

        window.SaleSortComboBox.SelectedIndex = 0;
        // Priority equals the agent's number, so index 1 (23 first) sorts descending and index 2
        // (01 first) ascending.
        window.PrioritySortCombobox.SelectedIndex = 1;
        Assert.Equal("Агент 23", Titles(window)[0]);
        window.PrioritySortCombobox.SelectedIndex = 2;
        Assert.Equal("Агент 01", Titles(window)[0]);
    }

    [AvaloniaFact]
    public void Type_filter_keeps_agents_of_that_type()
    {
        var window = Open();

        // Agents whose number % 6 is 2 share the type at seed index 2, ЗАО: 02, 08, 14, 20.
        window.TypeAgentSortCombobox.SelectedIndex = 3;

        Assert.Equal(["Агент 02", "Агент 08", "Агент 14", "Агент 20"], Titles(window).Order());
        Assert.All(Page(window), a => Assert.Equal("ЗАО", a.AgentType));
    }

    [AvaloniaFact]
    public void Discount_tiers_start_at_their_bounds()
    {
        var window = Open();
        window.TitleAgentSortComboBox.SelectedIndex = 1;

        // Sorted by title, agents 01–05 come first with totals 9999, 10000, 50000, 150000 and
        // 500000. Each total sits just under or exactly on a tier bound, giving 0%, 5%, 10%, 20%
        // and 25%.
        Assert.Equal(["0%", "5%", "10%", "20%", "25%"], Page(window).Take(Totals.Length).Select(a => a.Sale));
        // SalesQuantity compares as int?, hence the Cast on the expected totals.
        Assert.Equal(Totals.Cast<int?>(), Page(window).Take(Totals.Length).Select(a => a.SalesQuantity));
    }
}
