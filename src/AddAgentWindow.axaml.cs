/*
 * Collects a new agent's details from text boxes, a type combo box and a picked image, then stores
 * them as an Agent row through DemoAgentsContext. Picking an image saves a copy into an agents
 * folder beside the executable and records its path in PathToImage. AddAgent_OnClick requires that
 * path before it will save. A missing field, an unknown type or a non-numeric priority makes the
 * click return without saving or feedback, and a successful save closes the window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using System.Security.AccessControl;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Media.Imaging;
using Avalonia.Platform.Storage;
using valnoto.Models;
using Microsoft.EntityFrameworkCore.Metadata.Internal;

namespace valnoto;

public partial class AddAgentWindow : Window
{
    public MainWindow.AgentPresenter _agent;
    public string PathToImage = String.Empty;
    public MainWindow.AgentPresenter agentPresenter;

    public AddAgentWindow()
    {
        using (var dbu = new DemoAgentsContext())
        {
            InitializeComponent();
            agentPresenter = new MainWindow.AgentPresenter();
        }
    }

    async Task<Bitmap> SelectAndSaveImage()
    {
        IReadOnlyList<IStorageFile> showDialog = await StorageProvider.OpenFilePickerAsync(
            new FilePickerOpenOptions
            {
                Title = "Select an image",
                FileTypeFilter = new[] { FilePickerFileTypes.ImageAll },
            });
        try
        {
            // A cancelled pick gives an empty list, so First() throws inside the try and the
            // method returns null, leaving PathToImage unchanged.
            Bitmap bmp = new Bitmap(showDialog.First().TryGetLocalPath());
            // The copy is named with the first eight hex characters of a new GUID, e.g.
            // "3f2a9c1b.jpg".
            string shortGuid = Guid.NewGuid().ToString("N").Substring(0, 8);
            string path = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "agents", shortGuid + ".jpg");
            bmp.Save(path);
            // PathToImage is set only after Save returns, so a non-empty value means a copy was
            // written.
            PathToImage = path;
            return bmp;
        }
        catch
        {
            return null;
        }
    }

    public void AddAgent_OnClick(object sender, RoutedEventArgs e)
    {
        using (var bd = new DemoAgentsContext())
        {
            // DirectorNameTextBox is not checked, so the director name may be empty, while every
            // other field and a saved image are required.
            if (string.IsNullOrWhiteSpace(TitleTextBox.Text) ||
                string.IsNullOrWhiteSpace(AddressTextBox.Text) ||
                string.IsNullOrWhiteSpace(InnTextBox.Text) ||
                string.IsNullOrWhiteSpace(KppTextBox.Text) ||
                string.IsNullOrWhiteSpace(PriorityTextBox.Text) ||
                string.IsNullOrWhiteSpace(EmailTextBox.Text) ||
                string.IsNullOrWhiteSpace(PhoneNumberTextBox.Text)
                || string.IsNullOrWhiteSpace(PathToImage))
            {
                return;
            }

            if (!(TypeAgentAddCombobox.SelectedItem is ComboBoxItem item)) return;

            string? selectedType = item.Content.ToString();
            // The combo item's text must equal an AgentType.Title exactly; with no match the click
            // returns without saving.
            AgentType type = bd.AgentTypes.FirstOrDefault(at => at.Title == selectedType);

            if (type == null)
            {
                return;
            }

            // "10" passes, but "ten" aborts the save.
            if (!int.TryParse(PriorityTextBox.Text, out int priority))
            {
                return;
            }

            Agent newAgent = new Agent
            {
                Title = TitleTextBox.Text,
                Address = AddressTextBox.Text,
                Inn = InnTextBox.Text,
                Kpp = KppTextBox.Text,
                Priority = priority,
                Email = EmailTextBox.Text,
                Phone = PhoneNumberTextBox.Text,
                Logo = PathToImage,
                DirectorName = DirectorNameTextBox.Text,
                AgentTypeId = type.Id
            };

            bd.Agents.Add(newAgent);
            bd.SaveChanges();
            // Close runs only after SaveChanges returns, so if the save throws, the window stays
            // open with its inputs.
            Close();

            return;
        }
    }
    private async void SelectImage(object sender, RoutedEventArgs e)
    {
        // The preview shows the saved bitmap, or is cleared when selection or saving failed.
        AgentImage.Source = await SelectAndSaveImage();
    }
}
