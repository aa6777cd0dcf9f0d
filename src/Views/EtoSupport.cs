/*
 * Builds a modal error-report dialog with Eto. The constructor keeps the exception, shows its
 * message, lays out the email and comment fields, and wires the two buttons. Send hands the stored
 * exception to the logger with the typed email and comment, then closes.
 */
#pragma warning disable CS1591, CS8618, IDE1006

using TELSAZO.Grade.Language;
using TELSAZO.Grade.Data;
using TELSAZO.Logging;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using System;

namespace TELSAZO.Grade.Views;

/// <summary>
/// Modal error report shown when a command fails. Send passes the error with the user's comment
/// to the logger; Cancel closes without sending.
/// </summary>
public class EtoSupport : Dialog
{
    private readonly Exception exception;
    private TextBox tbEmail;
    private TextArea taComment;
    private Button btnCancel;
    private Button btnSend;

    public EtoSupport(RhinoDoc doc, Exception ex)
    {
        this.exception = ex;

        this.tbEmail = new TextBox();
        this.taComment = new TextArea { Height = 120 };
        this.btnCancel = new Button { Text = Strings.Cancel, Width = 100 };
        this.btnSend = new Button { Text = Strings.Send, Width = 100 };

        ClientSize = new Size(500, 300);
        Title = Strings.Support;
        Icon = AssemblyResource.appicon_eto;

        var layout = new DynamicLayout
        {
            DefaultSpacing = new Size(5, 5),
            Padding = new Padding(10),
        };
        layout.AddSeparateRow(new Label { Text = string.Format(Strings.CommandErrorMessage, ex.Message) });
        layout.AddSeparateRow(new Label { Text = Strings.SupportErrorBodyPrompt });
        layout.AddSeparateRow(new Label { Text = Strings.Email }, tbEmail);
        layout.AddSeparateRow(new Label { Text = Strings.Comment }, taComment);
        // The leading null is a stretching spacer in Eto's DynamicLayout, which pushes both
        // buttons to the right.
        layout.AddSeparateRow(null, btnCancel, btnSend);
        Content = layout;

        btnCancel.Click += (s, e) => this.Close();
        btnSend.Click += BtnSend_Click;
    }

    private void BtnSend_Click(object? sender, EventArgs e)
    {
        // The email goes on the first line and the comment after it; empty fields still send the
        // exception, with only a line break as text.
        Logger.LogError(exception, tbEmail.Text + Environment.NewLine + taComment.Text);
        this.Close();
    }
}
