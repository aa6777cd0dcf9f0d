/*
 * Shows a dialog with rich-text license terms and records whether the user accepted them. Checking
 * the box sets the agreement flag and enables Agree; unchecking clears both. Agree only closes the
 * dialog, leaving the flag true, while Disagree clears the flag before closing. Closing the window
 * another way leaves the flag matching the checkbox. Callers read UserAgreedToTerms once the
 * dialog has closed.
 */
#pragma warning disable CS1591, CS8618, IDE1006

using TELSAZO.Grade.Language;
using TELSAZO.Grade.Data;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using System;

namespace TELSAZO.Grade.Views;

public class EtoEULA : Dialog
{
    /// <summary>
    /// True only if the checkbox was last left checked and Disagree was not pressed.
    /// </summary>
    internal bool UserAgreedToTerms { get => userAgreedToTerms; set => userAgreedToTerms = value; }

    private bool userAgreedToTerms = false;
    private RichTextArea rtEULA;
    private CheckBox cbIHaveReadAndAgreeToEULA;
    private Button btnDisagree;
    private Button btnAgree;



    public EtoEULA(RhinoDoc doc)
    {

        this.rtEULA = new RichTextArea
        {
            Rtf = AssemblyResource.eula,
            AllowDrop = false,
            ToolTip = Strings.EULA,
            ReadOnly = true,
            Height = 380,
        };

        this.cbIHaveReadAndAgreeToEULA = new CheckBox
        {
            Checked = false,
            Text = Strings.EULAPersonalStatement,
            Enabled = true,
        };

        this.btnDisagree = new Button
        {
            Text = Strings.Disagree,
            Width = 100,
        };

        // Starts disabled, so Agree can be pressed only after the checkbox is ticked.
        this.btnAgree = new Button
        {
            Text = Strings.Agree,
            Width = 100,
            Enabled = false,
        };

        ClientSize = new Size(800, 450);
        Title = Strings.EULAViewTitle;
        Icon = AssemblyResource.appicon_eto;


        var layout = new DynamicLayout
        {
            DefaultSpacing = new Size(5, 5),
            Padding = new Padding(10),
        };
        layout.AddSeparateRow(new Label { Text = Strings.ConditionalPermissionStatement });
        layout.AddSeparateRow(rtEULA);
        // The null acts as a flexible spacer in Eto's DynamicLayout, pushing Disagree left and the
        // checkbox and Agree right.
        layout.AddSeparateRow(btnDisagree, null, cbIHaveReadAndAgreeToEULA, btnAgree);
        Content = layout;

        cbIHaveReadAndAgreeToEULA.CheckedChanged += CbIHaveReadAndAgreeToEULA_CheckedChanged;
        btnAgree.Click += BtnAgree_Click;
        btnDisagree.Click += BtnDisagree_Click;

    }

    private void BtnDisagree_Click(object? sender, EventArgs e)
    {
        this.UserAgreedToTerms = false;
        this.Close();
    }

    /// <summary>
    /// The flag is not set here because Agree is enabled only while the checkbox, and so the flag,
    /// is true.
    /// </summary>
    private void BtnAgree_Click(object? sender, EventArgs e)
    {
        this.Close();
    }

    private void CbIHaveReadAndAgreeToEULA_CheckedChanged(object? sender, EventArgs e)
    {
        // The sender is the agreement checkbox, whose state drives both the flag and the Agree
        // button.
        if (((CheckBox)sender!).Checked!.Value)
        {
            this.userAgreedToTerms = true;
            this.btnAgree.Enabled = true;
        }
        else
        {
            this.userAgreedToTerms = false;
            this.btnAgree.Enabled = false;
        }
    }
}
