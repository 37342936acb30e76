using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[CollectionDefinition("Client")]
public class ClientCollection : ICollectionFixture<ServiceHost>
{
}

/// <summary>
/// Works the client's windows as a user does: clicks controls found by name, and answers the modal
/// dialogs that a click opens, recording the text of every message box.
/// </summary>
public static class User
{
    public static string Resource(string key)
    {
        return NorreLia.Properties.Resources.ResourceManager.GetString(key);
    }

    public static T Find<T>(Control parent, string name) where T : class
    {
        return parent.Controls.Find(name, true).Single() as T;
    }

    public static void Click(Control parent, string name)
    {
        Find<Button>(parent, name).PerformClick();
    }

    /// <summary>
    /// The common dialog (file or colour dialog) behind a modal form, or null.
    /// </summary>
    public static CommonDialog CommonDialogOf(Form form)
    {
        return form.GetType().GetField("owner", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(form) as CommonDialog;
    }

    /// <summary>
    /// Types a path into a file dialog and clicks its Open or Save button.
    /// </summary>
    public static void PickFile(Form form, string path)
    {
        CommonDialog dialog = CommonDialogOf(form);
        ((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog)).Text = path;
        ((Button)typeof(FileDialog).GetField("openSaveButton", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog)).PerformClick();
    }

    /// <summary>
    /// Runs action; each modal dialog it opens is handed to answer, and each message box is
    /// answered with messageAnswer. Returns the message boxes' texts in order.
    /// </summary>
    public static List<string> Answering(Action action, Action<Form> answer = null, DialogResult messageAnswer = DialogResult.OK)
    {
        List<string> messages = new List<string>();
        HashSet<Form> answered = new HashSet<Form>();
        Timer timer = new Timer { Interval = 50 };
        timer.Tick += (sender, e) =>
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible).ToList())
            {
                if (!answered.Add(form))
                {
                    continue;
                }
                FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                if (text != null)
                {
                    messages.Add((string)text.GetValue(form));
                    form.DialogResult = messageAnswer;
                }
                else if (answer != null)
                {
                    // Answered from the dialog's own loop, so that a dialog it opens is answered too.
                    form.BeginInvoke(answer, form);
                }
                else
                {
                    form.DialogResult = DialogResult.Cancel;
                }
            }
        };
        timer.Start();
        try
        {
            action();
        }
        finally
        {
            timer.Stop();
            timer.Dispose();
        }
        return messages;
    }
}
