/*
 * Dialog that edits one agent's priority. The constructor loads the current value into the text
 * box. Saving reloads the agent in a fresh context, writes the parsed number and closes the
 * window.
 */
using System.Linq;
using Avalonia.Controls;
using Avalonia.Interactivity;
using valnoto.Models;

namespace valnoto;

public partial class PriorityWindow : Window
{
    private readonly int agentId;

    public PriorityWindow(int agentId)
    {
        // Each step opens and disposes its own context, so no tracked entity outlives the call.
        using (var ctx = new DemoAgentsContext())
        {
            InitializeComponent();
            this.agentId = agentId;
            // First throws if no agent has this id, so the window cannot open for a missing agent.
            PriorityTextBox.Text = ctx.Agents.First(a => a.Id == agentId).Priority.ToString();
        }
    }

    /// <summary>
    /// A priority that is not a whole number saves nothing and leaves the window open.
    /// </summary>
    private void SavePriority_OnClick(object? sender, RoutedEventArgs e)
    {
        using (var ctx = new DemoAgentsContext())
        {
            if (!int.TryParse(PriorityTextBox.Text, out int priority))
                return;

            // The agent is loaded again in this context so that the change is tracked and
            // SaveChanges writes an update.
            var agent = ctx.Agents.First(a => a.Id == agentId);
            agent.Priority = priority;
            ctx.SaveChanges();
            // Close runs only after SaveChanges returns, so a failed save leaves the window open.
            Close();
        }
    }
}
