using NorreLia.Properties;
using System.Text;
using System.Windows.Forms;

namespace NorreLia
{
    static class GUITools
    {
        /// <summary>
        /// Walks the control and all its children recursively, using each visible text as the
        /// resource key for its translation.
        /// </summary>
        public static void LocalizeControl(Control control)
        {
            string localized = Resources.ResourceManager.GetString(control.Text);
            // Keeps the original text when the resource has no entry for it.
            if (localized != null)
                control.Text = localized;

            if (control is ComboBox)
            {
                var contObj = (ComboBox)control;
                for (int i = 0; i < contObj.Items.Count; i++)
                {
                    // Only plain string items are looked up; bound objects keep their own display
                    // text.
                    if (contObj.Items[i] is string)
                    {
                        localized = Resources.ResourceManager.GetString(contObj.Items[i].ToString());
                        if (localized != null)
                            contObj.Items[i] = localized;
                    }
                }
            }

            if (control is ToolStrip)
            {
                var toStrip = (ToolStrip)control;
                for (int i = 0; i < toStrip.Items.Count; i++)
                {
                    // As in the other lookups, a text with no resource entry is kept.
                    if (toStrip.Items[i].Name != "toolStripStatusLabelDataReceived")
                        toStrip.Items[i].Text = Resources.ResourceManager.GetString(toStrip.Items[i].Text) ?? toStrip.Items[i].Text;
                }
            }

            if (control is MenuStrip)
            {
                var menStrip = (MenuStrip)control;
                for (int q = 0; q < menStrip.Items.Count; q++)
                {
                    if (menStrip.Items[q] is ToolStripMenuItem)
                    {
                        var item = menStrip.Items[q] as ToolStripMenuItem;
                        for (int i = 0; i < item.DropDownItems.Count; i++)
                        {
                            item.DropDownItems[i].Text = Resources.ResourceManager.GetString(item.DropDownItems[i].Text) ?? item.DropDownItems[i].Text;
                            // Tooltips are translated only when set, since a null key cannot be
                            // looked up. Texts and tooltips with no resource entry are kept.
                            if (item.DropDownItems[i].ToolTipText != null)
                                item.DropDownItems[i].ToolTipText = Resources.ResourceManager.GetString(item.DropDownItems[i].ToolTipText) ?? item.DropDownItems[i].ToolTipText;
                        }
                    }
                }
            }
            // Child controls are handled after the parent, so nested panels and strips are
            // translated too.
            foreach (Control c in control.Controls)
            {
                LocalizeControl(c);
            }
        }
    }
}
