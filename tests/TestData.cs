using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Interactivity;
using Avalonia.Media.Imaging;
using Avalonia.Threading;
using Microsoft.EntityFrameworkCore;
using valnoto.Models;
using Xunit;

[assembly: AvaloniaTestApplication(typeof(valnoto.Tests.TestData))]
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace valnoto.Tests;

/// <summary>
/// The program's own App on the headless platform, against the database that .ci/run makes.
/// Each test starts from 23 agents "Агент 01" … "Агент 23": type by number mod 6 (01 is МФО,
/// 02 ЗАО, 06 ООО), priority and phone "79000000NNN" by number. Agents 01 to 05 have sales
/// worth 9999, 10000, 50000, 150000 and 500000 (one discount tier each) in two sales, the last
/// in 2020 + number. Agent 01 has a logo file, 02 a logo that does not exist.
/// </summary>
public abstract class TestData
{
    public static readonly int[] Totals = [9999, 10000, 50000, 150000, 500000];

    public static AppBuilder BuildAvaloniaApp() => AppBuilder.Configure<App>()
        .UseSkia().WithInterFont()
        .UseHeadless(new AvaloniaHeadlessPlatformOptions { UseHeadlessDrawing = false });

    protected TestData()
    {
        var logo = Path.Combine(AppContext.BaseDirectory, "agents", "logo.png");
        Directory.CreateDirectory(Path.GetDirectoryName(logo)!);
        using (var bitmap = new WriteableBitmap(new PixelSize(4, 4), new Vector(96, 96)))
            bitmap.Save(logo);

        using var ctx = new DemoAgentsContext();
        ctx.Database.ExecuteSqlRaw("TRUNCATE agent, product, product_sale RESTART IDENTITY");
        var types = ctx.AgentTypes.OrderBy(t => t.Id).ToList();
        var product = new Product { MinCostForAgent = 1 };
        for (var i = 1; i <= 23; i++)
        {
            var agent = new Agent
            {
                Title = $"Агент {i:D2}", AgentTypeId = types[i % 6].Id, Priority = i,
                Address = "Адрес", Inn = "7700000000", Kpp = "770001001", DirectorName = "Директор",
                Phone = $"79000000{i:D3}", Email = $"agent{i}@mail.ru",
                Logo = i == 1 ? "agents/logo.png" : i == 2 ? "agents/missing.png" : null
            };
            if (i <= Totals.Length)
            {
                agent.ProductSales.Add(new ProductSale
                    { Product = product, SaleDate = new DateOnly(2020, 1, 1), ProductCount = Totals[i - 1] - 1 });
                agent.ProductSales.Add(new ProductSale
                    { Product = product, SaleDate = new DateOnly(2020 + i, 1, 1), ProductCount = 1 });
            }
            ctx.Agents.Add(agent);
        }
        ctx.SaveChanges();
    }

    protected static Agent Row(string title)
    {
        using var ctx = new DemoAgentsContext();
        return ctx.Agents.Single(a => a.Title == title);
    }

    /// <summary>The agents that the main window's list shows on its current page.</summary>
    protected static List<MainWindow.AgentPresenter> Page(MainWindow window) =>
        ((IEnumerable<MainWindow.AgentPresenter>)window.AgentListBox.ItemsSource!).ToList();

    protected static void Click(Button button)
    {
        button.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        Dispatcher.UIThread.RunJobs();
    }

    /// <summary>Runs the UI thread's jobs until the async handlers have closed the window.</summary>
    protected static async Task WaitClosed(Window window)
    {
        for (var i = 0; i < 100 && window.IsVisible; i++)
        {
            await Task.Delay(50);
            Dispatcher.UIThread.RunJobs();
        }
    }
}
