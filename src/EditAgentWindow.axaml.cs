/*
 * Lets the user edit an existing agent and save it to the database. The constructor loads agent
 * type titles into the combo box, then Otrisovka fills the controls from the agent. The image
 * picker copies the chosen file into the application's agents folder and keeps its relative path
 * in PathToImage. Saving copies the field values onto the agent, writes it and closes the window
 * with the agent as result. Each method opens its own short-lived DemoAgentsContext, and the agent
 * and PathToImage are the state they share.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Media.Imaging;
using Avalonia.Platform.Storage;
using valnoto.Models;
namespace valnoto;

public partial class EditAgentWindow : Window
{
    /// <summary>
    /// Holds only titles, not ids, so the combo box items are strings and the type id has to be
    /// found again by matching the title.
    /// </summary>
    public List<string> AgentTypesList { get; }
    public Agent agent;
    public string PathToImage = string.Empty;

    public EditAgentWindow(Agent agentInput)
    {
        using (DemoAgentsContext ctx = new DemoAgentsContext())
        {
            // The controls must be created before anything sets ItemsSource or their text.
            // Otrisovka runs after ItemsSource is set, so the title it selects is already one of
            // the items.
            InitializeComponent();
            agent = agentInput;
            AgentTypesList = ctx.AgentTypes.Select(a => a.Title).ToList();
            TypeAgentAddCombobox.ItemsSource = AgentTypesList;
            
            Otrisovka();
        }
        
    }

    /// <summary>
    /// Fields are checked and copied in order, and the first blank field or non-numeric priority
    /// exits silently. Fields copied before that exit stay changed on the agent, but nothing
    /// is saved.
    /// </summary>
    private async void EditAgent_OnClick(object? sender, RoutedEventArgs e)
    {
        using (DemoAgentsContext ctx = new DemoAgentsContext())
        {
            if (string.IsNullOrWhiteSpace(TitleTextBox.Text))
                return;

            agent.Title = TitleTextBox.Text;
            if (!int.TryParse(PriorityTextBox.Text, out int priority))
                return;

            agent.Priority = priority;
            if (string.IsNullOrWhiteSpace(AddressTextBox.Text))
                return;

            agent.Address = AddressTextBox.Text;
            if (string.IsNullOrWhiteSpace(InnTextBox.Text))
                return;

            agent.Inn = InnTextBox.Text;
            if (string.IsNullOrWhiteSpace(KppTextBox.Text))
                return;

            agent.Kpp = KppTextBox.Text;
            if (string.IsNullOrWhiteSpace(DirectorNameTextBox.Text))
                return;

            agent.DirectorName = DirectorNameTextBox.Text;
            if (string.IsNullOrWhiteSpace(PhoneNumberTextBox.Text))
                return;

            agent.Phone = PhoneNumberTextBox.Text;
            if (string.IsNullOrWhiteSpace(EmailTextBox.Text))
                return;

            agent.Email = EmailTextBox.Text;
            AgentType? selectedAgentType = TypeAgentAddCombobox.SelectedItem as AgentType;
            if (selectedAgentType != null)
            {
                agent.AgentTypeId = selectedAgentType.Id;
            }

            if (!string.IsNullOrEmpty(PathToImage))
            {
                agent.Logo = PathToImage;
            }
            // The agent comes from outside this context, so Update attaches it and marks
            // every property modified. The whole row is written, not only the changed fields.
            ctx.Agents.Update(agent);
            await ctx.SaveChangesAsync();
            // The updated agent becomes the window's result for a caller awaiting ShowDialog.
            Close(agent);
        }
    }
    /// <summary>
    /// Returns null on any failure: First throws if the picker was cancelled, and the Bitmap
    /// constructor or Save can throw on a missing path. PathToImage is only set after Save
    /// succeeds, so a failure keeps the earlier value.
    /// </summary>
    private async Task<Bitmap?> SelectAndSaveImage()
    {
        var storageFile = await StorageProvider.OpenFilePickerAsync(new FilePickerOpenOptions
        {
            Title = "Select an image",
            FileTypeFilter = new[] { FilePickerFileTypes.ImageAll }
        });

        try
        {
            var bmp = new Bitmap(storageFile.First().TryGetLocalPath());

            // The "N" format gives 32 hex digits with no hyphens, and the first 8 are kept as the
            // file name, for example "3f2a9c01.jpg".
            string shortGuid = Guid.NewGuid().ToString("N").Substring(0, 8);
            
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "agents", $"{shortGuid}.jpg");
            bmp.Save(path);
            // A relative path with a forward slash is stored. Otrisovka later resolves it against
            // the application folder.
            PathToImage = "agents/"+shortGuid+".jpg";
            
            
            
            return  bmp;
        }
        catch
        {
            return null;
        }
    }
    private async void SelectImage(object? sender, RoutedEventArgs e)
    {
        // When picking fails, the preview is cleared, but the previous PathToImage is kept and
        // will still be saved.
        AgentImage.Source = await SelectAndSaveImage();
    }
    
    private void TypeAgentAddCombobox_OnSelectionChanged(object? sender, SelectionChangedEventArgs e)
    {
        using (DemoAgentsContext ctx = new DemoAgentsContext())
        {
            // The item is a title string, so the id is looked up by title. The agent is changed at
            // once, before the user saves.
            string? selectedTitle = TypeAgentAddCombobox.SelectedItem as string;
            if (selectedTitle != null)
            {
                AgentType foundAgentType = ctx.AgentTypes.FirstOrDefault(t => t.Title == selectedTitle);
                if (foundAgentType != null)
                {
                    agent.AgentTypeId = foundAgentType.Id;
                }
            }
        }
    }

    /// <summary>
    /// Copies the agent into the controls. PathToImage is taken from the logo only when that file
    /// exists. If the file is missing, PathToImage stays empty and saving leaves agent.Logo
    /// unchanged.
    /// </summary>
    private void Otrisovka()
    {
        using (DemoAgentsContext ctx = new DemoAgentsContext())
        {
            TitleTextBox.Text = agent.Title;
            PriorityTextBox.Text = agent.Priority.ToString();
            AddressTextBox.Text = agent.Address;
            InnTextBox.Text = agent.Inn;
            KppTextBox.Text = agent.Kpp;
            DirectorNameTextBox.Text = agent.DirectorName;
            PhoneNumberTextBox.Text = agent.Phone;
            EmailTextBox.Text = agent.Email;
            
            if (!string.IsNullOrEmpty(agent.Logo))
            {
                var logoPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, agent.Logo);
                if (File.Exists(logoPath))
                {
                    var bmp = new Bitmap(logoPath);
                    AgentImage.Source = bmp;
                    PathToImage = agent.Logo;
                }
            }
            
            // An id of 0 is treated as no type. Setting SelectedItem raises SelectionChanged,
            // which writes the same id back onto the agent.
            if (agent.AgentTypeId != 0)
            {
                var agentTypeTitle = ctx.AgentTypes
                    .FirstOrDefault(t => t.Id == agent.AgentTypeId)?.Title;
                if (agentTypeTitle != null)
                {
                    TypeAgentAddCombobox.SelectedItem = agentTypeTitle;
                }
            }
        }
    }
}
