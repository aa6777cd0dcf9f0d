/*
 * Hidden Rhino command that asks whether to hide, show or toggle the schedule panel, then opens or
 * closes it to match. RunCommand runs CommandLogic and logs any exception, with a chance for user
 * feedback, before returning failure.
 */
using System;
using TELSAZO.Grade.Views;
using Eto.Forms;
using Rhino;
using Rhino.Commands;
using Command = Rhino.Commands.Command;
using Rhino.UI;

namespace TELSAZO.Grade.Commands;
[CommandStyle(Style.Hidden)]
public class CmdSchedulePanel : Command
{
    /// <summary>
    /// Each construction overwrites this, so Instance returns the most recently constructed
    /// command.
    /// </summary>
    static CmdSchedulePanel _instance;
    public CmdSchedulePanel()
    {
      _instance = this;
    }

    ///<summary>The only instance of the CmdSchedulePanel command.</summary>
    public static CmdSchedulePanel Instance
    {
      get { return _instance; }
    }

    public override string EnglishName => "DLGRTogglePanel";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      try
      {
        return CommandLogic(doc, mode);

      }
      catch (Exception ex)
      {
        Logging.Logger.ManageErrorWithUserFeedbackOpportunity(ex, doc);
        return Result.Failure;
      }
    }
    protected Result CommandLogic(RhinoDoc doc, RunMode mode)
    {
      var panelID = EtoMainPanel.PanelId;
      // Visibility is read once before prompting, and every branch below compares against this
      // snapshot.
      var visible = Panels.IsPanelVisible(panelID);
      var msg = visible
          ? "Schedule panel is visible. New value"
          : "Scheulde panel is hidden. New value";
      
      var go = new Rhino.Input.Custom.GetOption();
      go.SetCommandPrompt(msg);
      var hideOption = go.AddOption("Hide");
      var showOption = go.AddOption("Show");
      var toggleOption = go.AddOption("Toggle");
      go.Get();
      // A cancelled or otherwise unsuccessful prompt returns its own result and leaves the panel
      // unchanged.
      if (go.CommandResult() != Result.Success)
      {
        return go.CommandResult();
      }
      
      var option = go.Option();
      if (option == null)
      {
        return Result.Failure;
      }

      var optionIndex = option.Index;

      // Hide and Show act only when a change is needed, so choosing the current state still
      // returns success.
      if (optionIndex == hideOption)
      {
        if (visible)
        {
          Panels.ClosePanel(panelID);
        }
      }
      else if (optionIndex == showOption)
      {
        if (!visible)
        {
          Panels.OpenPanel(panelID);
        }
      }
      else if (optionIndex == toggleOption)
      {
        if (visible)
        {
          Panels.ClosePanel(panelID);
        }
        else
        {
          Panels.OpenPanel(panelID);
        }
      }

      return Result.Success;
    }
}
