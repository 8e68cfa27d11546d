/*
 * Drive the add, edit and priority dialogs through button clicks, then check the database through
 * Row and the main list through Page. TestData reseeds the database before each test, so every
 * test starts from 23 agents.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Avalonia.Headless.XUnit;
using valnoto.Models;
using Xunit;

namespace valnoto.Tests;

public class AddAgentWindowTests : TestData
{
    /// <summary>
    /// Fills every field with valid values. SelectedIndex 2 is saved as AgentTypeId 3 (checked
    /// below), and the logo path is the file that TestData writes.
    /// </summary>
    private static void Fill(AddAgentWindow window)
    {
        window.TitleTextBox.Text = "Ясень";
        window.AddressTextBox.Text = "Москва, ул. Лесная, 1";
        window.InnTextBox.Text = "7701234567";
        window.KppTextBox.Text = "770101001";
        window.PriorityTextBox.Text = "7";
        window.DirectorNameTextBox.Text = "Иванов И. И.";
        window.EmailTextBox.Text = "yasen@mail.ru";
        window.PhoneNumberTextBox.Text = "74951234567";
        window.TypeAgentAddCombobox.SelectedIndex = 2;
        window.PathToImage = Path.Combine(System.AppContext.BaseDirectory, "agents", "logo.png");
    }

    [AvaloniaFact]
    public void Saved_agent_is_in_the_database_and_the_list()
    {
        var main = new MainWindow();
        main.Show();
        // Index 2 sorts titles in descending order; "Ясень" comes after every "Агент …", so it
        // lands first on page one.
        main.TitleAgentSortComboBox.SelectedIndex = 2;
        Click(main.AddAgent);
        // The add dialog opens as a window owned by main, which is how the test finds it.
        var window = main.OwnedWindows.OfType<AddAgentWindow>().Single();
        Fill(window);

        Click(window.SaveButton);

        // A hidden window means the save went through.
        Assert.False(window.IsVisible);
        var row = Row("Ясень");
        Assert.Equal(("Москва, ул. Лесная, 1", "7701234567", "770101001", 7, "Иванов И. И.", "yasen@mail.ru",
                "74951234567", window.PathToImage, 3),
            (row.Address, row.Inn, row.Kpp, row.Priority, row.DirectorName, row.Email, row.Phone, row.Logo,
                row.AgentTypeId));
        // The main list is refreshed after saving and shows the new agent with its logo loaded.
        var first = Page(main)[0];
        Assert.Equal("Ясень", first.Title);
        Assert.NotNull(first.Image);
    }

    [AvaloniaFact]
    public void Blank_field_bad_priority_or_no_type_saves_nothing()
    {
        var window = new AddAgentWindow();
        window.Show();

        // Three failing attempts: a whitespace-only KPP, priority "7.5" and no selected type.
        Fill(window);
        window.KppTextBox.Text = " ";
        Click(window.SaveButton);
        Fill(window);
        window.PriorityTextBox.Text = "7.5";
        Click(window.SaveButton);
        Fill(window);
        window.TypeAgentAddCombobox.SelectedIndex = -1;
        Click(window.SaveButton);

        Assert.True(window.IsVisible);
        using (var ctx = new DemoAgentsContext())
            Assert.Equal(23, ctx.Agents.Count());

        // A blank director name is accepted and stored as an empty string, not null.
        Fill(window);
        window.DirectorNameTextBox.Text = "";
        Click(window.SaveButton);
        Assert.False(window.IsVisible);
        Assert.Equal("", Row("Ясень").DirectorName);
    }
}

public class EditAgentWindowTests : TestData
{
    /// <summary>
    /// The context is disposed before the window shows, so the window gets a detached agent. The !
    /// relies on the title existing.
    /// </summary>
    private static EditAgentWindow Open(string title)
    {
        using var ctx = new DemoAgentsContext();
        var agent = ctx.Agents.FirstOrDefault(a => a.Title == title);
        var window = new EditAgentWindow(agent!);
        window.Show();
        return window;
    }

    [AvaloniaFact]
    public async Task Saves_title_and_type_and_keeps_the_rest()
    {
        var before = Row("Агент 01");
        var window = Open("Агент 01");
        // Agent 01 has type index 1 % 6 = 1 in the seed, which is МФО; the combo box holds type
        // titles as strings.
        Assert.Equal(("Агент 01", "МФО"), (window.TitleTextBox.Text, window.TypeAgentAddCombobox.SelectedItem));

        window.TitleTextBox.Text = "Агент первый";
        window.TypeAgentAddCombobox.SelectedItem = "ЗАО";
        Click(window.SaveButton);
        // The edit save finishes asynchronously, so the RunJobs in Click is not enough and the
        // test polls until the window closes.
        await WaitClosed(window);

        Assert.False(window.IsVisible);
        var row = Row("Агент первый");
        Assert.Equal(3, row.AgentTypeId);
        // Fields the test does not edit keep their stored values.
        Assert.Equal((before.Phone, before.Priority, before.Inn, before.Email, before.Logo),
            (row.Phone, row.Priority, row.Inn, row.Email, row.Logo));
    }

    [AvaloniaFact]
    public void Blank_field_or_bad_priority_leaves_the_row()
    {
        var window = Open("Агент 03");

        // The first click fails on priority "high", the second on the blank email; the new title
        // is therefore not saved either.
        window.PriorityTextBox.Text = "high";
        window.TitleTextBox.Text = "Новое имя";
        Click(window.SaveButton);
        window.PriorityTextBox.Text = "5";
        window.EmailTextBox.Text = "";
        Click(window.SaveButton);

        Assert.True(window.IsVisible);
        // Priority 3 and this email are the seed values for agent 03.
        Assert.Equal((3, "agent3@mail.ru"), (Row("Агент 03").Priority, Row("Агент 03").Email));
    }
}

public class PriorityWindowTests : TestData
{
    [AvaloniaFact]
    public void Saves_a_whole_number_priority()
    {
        // The seed gives agent 04 priority 4, which the window shows as "4".
        var window = new PriorityWindow(Row("Агент 04").Id);
        window.Show();
        Assert.Equal("4", window.PriorityTextBox.Text);

        window.PriorityTextBox.Text = "42";
        Click(window.SaveButton);

        Assert.False(window.IsVisible);
        Assert.Equal(42, Row("Агент 04").Priority);
    }

    [AvaloniaFact]
    public void Other_text_saves_nothing()
    {
        var window = new PriorityWindow(Row("Агент 04").Id);
        window.Show();

        // "4,2" is not a whole number for int.TryParse, so the stored priority stays 4.
        window.PriorityTextBox.Text = "4,2";
        Click(window.SaveButton);

        Assert.True(window.IsVisible);
        Assert.Equal(4, Row("Агент 04").Priority);
    }
}
