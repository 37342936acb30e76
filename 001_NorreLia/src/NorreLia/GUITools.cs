/*
 * Translates a control tree in place, using each visible text as the key into the resource strings
 * and keeping the text when no entry exists. A control's own text is handled first, then string
 * items of a combo box, items of a tool strip and first-level drop-down items of a menu strip, and
 * then every child control recursively.
 */
using NorreLia.Properties;
using System.Text;
using System.Windows.Forms;

namespace NorreLia
{
    static class GUITools
    {
        public static void LocalizeControl(Control control)
        {
            // Returns null when the resource set has no entry for this text, which leaves the text
            // unchanged.
            string localized = Resources.ResourceManager.GetString(control.Text);
            if (localized != null)
                control.Text = localized;

            if (control is ComboBox comboBox)
            {
                for (int i = 0; i < comboBox.Items.Count; i++)
                {
                    // Only string items are used as keys, so items of other types keep their
                    // display.
                    if (comboBox.Items[i] is string)
                    {
                        localized = Resources.ResourceManager.GetString(comboBox.Items[i].ToString());
                        if (localized != null)
                            comboBox.Items[i] = localized;
                    }
                }
            }

            if (control is ToolStrip toolStrip)
            {
                for (int i = 0; i < toolStrip.Items.Count; i++)
                {
                    // As in the other lookups, a text with no resource entry is kept.
                    if (toolStrip.Items[i].Name != "toolStripStatusLabelDataReceived")
                        toolStrip.Items[i].Text = Resources.ResourceManager.GetString(toolStrip.Items[i].Text) ?? toolStrip.Items[i].Text;
                }
            }

            // MenuStrip derives from ToolStrip, so its top-level item texts were already
            // translated above; this branch adds one level of drop-down items.
            if (control is MenuStrip menuStrip)
            {
                for (int q = 0; q < menuStrip.Items.Count; q++)
                {
                    if (menuStrip.Items[q] is ToolStripMenuItem)
                    {
                        var item = menuStrip.Items[q] as ToolStripMenuItem;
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
            // Depth-first recursion means one call on a form covers all nested controls.
            foreach (Control c in control.Controls)
            {
                LocalizeControl(c);
            }
        }
    }
}
