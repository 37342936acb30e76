/*
 * Edits one EnhancementRule held in m_Rule, a new rule that the constructor fills from the
 * caller's rule through CopyFrom before showing it in the controls. Choosing an action in the
 * combo sets m_Rule.Action and its parameter types, clears every input and shows the matching
 * panel. The image pickers and colour pickers write straight into m_Rule as the user picks, and
 * RefreshDetails previews the rule's Base64 image data. OK copies the remaining control values
 * into m_Rule, runs Validate and closes only when it passes, after which GetRule hands back
 * m_Rule.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace NorreLia
{
    public partial class FormEnhancementRuleEditor : Form
    {
        /// <summary>
        /// The working copy every handler reads and writes; it is the object GetRule returns, so
        /// edits made before Cancel also remain on it.
        /// </summary>
        private EnhancementRule m_Rule;

        public FormEnhancementRuleEditor(EnhancementRule rule)
        {
            InitializeComponent();
            // Starts from a blank rule so the editor has a complete object even when the caller
            // passes null for a new rule.
            m_Rule = new EnhancementRule("", null);

            if (rule != null)
            {
                // When a rule is given, its contents are taken over here, and the dialog from then
                // on works only on m_Rule.
                m_Rule.CopyFrom(rule);
            }

            //Hide the Background option
            radioButtonBackground.Visible = false;

            comboBoxActions.Items.Clear();
            // Lists every action except NONE, REPLACE_TEXT and CHANGE_FONT, adding each under its
            // enum name; the handlers later match the combo text against localized resource
            // strings instead.
            foreach (Actions evalue in Enum.GetValues(typeof(Actions)))
            {
                switch (evalue)
                {
                    case Actions.NONE:
                        break;
                    case Actions.REPLACE_TEXT:
                        //Not offered in the list
                        break;
                    case Actions.CHANGE_FONT:
                        //Not offered in the list
                        break;
                    default:
                        comboBoxActions.Items.Add(evalue.ToString());
                        break;
                }
            }
            // Runs after the items are added and before the rule is shown, so ShowRuleInGUI's
            // lookup sees the controls in their localized state.
            GUITools.LocalizeControl(this);
            ShowRuleInGUI(m_Rule);
        }

        /// <summary>
        /// Puts a rule's values into the controls; it is only called with m_Rule, which is why the
        /// image branch reads m_Rule.ImageName directly.
        /// </summary>
        private void ShowRuleInGUI(EnhancementRule rule)
        {
            textBoxRuleName.Text = rule.RuleName;
            // Setting the index raises comboBoxActions_SelectedIndexChanged, which clears all
            // inputs and sets the parameter types, so this must run before the switch below fills
            // the fields or they would be wiped again. FindString matches by prefix and gives -1
            // when nothing matches.
            comboBoxActions.SelectedIndex = comboBoxActions.FindString(global::NorreLia.Properties.Resources.ResourceManager.GetString(rule.Action.ToString()));
            switch (rule.Action)
            {
                case Actions.INSERT_IMAGE:
                    // Maps the stored position text onto the radio buttons; any other value, such
                    // as an empty one for a new rule, falls back to TOP.
                    switch (rule.ActionParameter1.Value)
                    {
                        case "TOP":
                            {
                                this.radioButtonTop.Checked = true;
                                break;
                            }
                        case "BOTTOM":
                            {
                                this.radioButtonBottom.Checked = true;

                                break;
                            }
                        case "BACKGROUND":
                            {
                                this.radioButtonBackground.Checked = true;
                                break;
                            }
                        default:
                            {
                                this.radioButtonTop.Checked = true;
                                break;
                            }
                    }
                    this.textBoxImageFileName.Text = m_Rule.ImageName;
                    // Shows the image preview together with its size text in label1; the decode
                    // just below sets the same picture again without touching label1.
                    this.RefreshDetails();
                    try
                    {
                        // An empty ImageDataB64 means no image is loaded yet, so the preview is
                        // cleared instead of decoding.
                        if (rule.ImageDataB64 != "")
                        {
                            byte[] bitmapData = Convert.FromBase64String(rule.ImageDataB64);
                            // The bitmap reads its stream for as long as it lives, so the stream
                            // stays open.
                            MemoryStream stream = new MemoryStream(bitmapData);
                            pictureBoxActionImage.Image = new Bitmap(stream);
                        }
                        else
                        {
                            pictureBoxActionImage.Image = null;
                        }
                    }
                    catch
                    {
                        //Error displaying image - could be becaused it wasn't set yet.
                        pictureBoxActionImage.Image = null;
                    }
                    break;

                case Actions.REPLACE_TEXT:
                case Actions.COLOR_TEXT:
                case Actions.HIGHLIGHT_TEXT:
                    // The three text actions share one panel and fill both parameter boxes the
                    // same way; only the labels, set by the selection handler, differ.
                    textBoxParameter1.Text = rule.ActionParameter1.Value;
                    checkBoxUseWildcards.Checked = rule.UseWildcardSearch;
                    textBoxParameter2.Text = rule.ActionParameter2.Value;

                    break;

                case Actions.CHANGE_FONT:
                    textBoxParameter1.Text = rule.ActionParameter1.Value;
                    checkBoxUseWildcards.Checked = rule.UseWildcardSearch;
                    // CHANGE_FONT keeps the font name in ActionParameter2, selected here by prefix
                    // match; no match leaves the font combo unselected.
                    comboBoxFonts.SelectedIndex = comboBoxFonts.FindString(rule.ActionParameter2.Value);
                    break;
            }
        }

        /// <summary>
        /// Return the rule object.
        /// </summary>
        /// <returns></returns>
        public EnhancementRule GetRule()
        {
            // Returns the same instance the dialog edited rather than a new one, so callers should
            // check the dialog result before using it.
            return m_Rule;
        }

        /// <summary>
        /// Runs for every selection change, including the one ShowRuleInGUI triggers, so each
        /// branch resets the inputs and reassigns the parameter types for the new action.
        /// </summary>
        private void comboBoxActions_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Reverse lookup from displayed text to enum value: the first action whose localized
            // resource string equals the selected item wins; if none matches, m_Rule.Action keeps
            // its previous value.
            foreach (Actions ac in Enum.GetValues(typeof(Actions)))
            {
                if (comboBoxActions.SelectedItem.ToString() == global::NorreLia.Properties.Resources.ResourceManager.GetString(ac.ToString()))
                {
                    m_Rule.Action = ac;
                    break;
                }
            }
            switch (m_Rule.Action)
            {
                case Actions.NONE:
                    // NONE hides every action-specific control so only the name and action combo
                    // remain.
                    this.panelInsertImage.Visible = false;
                    this.pictureBoxActionImage.Visible = false;
                    this.label1.Visible = false;
                    this.panelModifyText.Visible = false;
                    this.labelInstructions.Visible = false;
                    this.richTextBoxInstructions.Visible = false;
                    this.textBoxParameter1.Text = "";
                    this.textBoxParameter2.Text = "";
                    this.richTextBoxInstructions.Text = "";
                    this.pictureBoxActionImage.Image = null;
                    this.textBoxImageFileName.Text = "";
                    break;
                case Actions.INSERT_IMAGE:
                    // Both panels sit at the same location in the group box, so exactly one of
                    // panelInsertImage and panelModifyText is made visible per action.
                    this.panelInsertImage.Visible = true;
                    this.pictureBoxActionImage.Visible = true;
                    this.label1.Visible = true;
                    this.panelModifyText.Visible = false;
                    this.labelInstructions.Visible = true;
                    this.richTextBoxInstructions.Visible = true;
                    this.textBoxParameter1.Text = "";
                    this.textBoxParameter2.Text = "";
                    this.richTextBoxInstructions.Text = "";
                    this.pictureBoxActionImage.Image = null;
                    this.textBoxImageFileName.Text = "";
                    //Set the param types for image insertion
                    m_Rule.ActionParameter1.Type = ParameterTypes.POSITION;
                    // ActionParameter1 will hold the position name and ActionParameter2 the chosen
                    // file path, both filled in later by the radio buttons and the image pickers.
                    m_Rule.ActionParameter2.Type = ParameterTypes.FILENAME;
                    this.richTextBoxInstructions.Text = global::NorreLia.Properties.Resources.ResourceManager.GetString("INSTRUCTIONS_INSERT_IMAGE");
                    break;

                case Actions.REPLACE_TEXT:
                    this.panelInsertImage.Visible = false;
                    this.pictureBoxActionImage.Visible = false;
                    this.label1.Visible = false;
                    this.panelModifyText.Visible = true;
                    this.textBoxParameter2.Visible = true;
                    this.comboBoxFonts.Visible = false;
                    this.buttonSelectColor.Visible = false;
                    this.labelInstructions.Visible = true;
                    this.richTextBoxInstructions.Visible = true;
                    this.textBoxParameter1.Text = "";
                    this.textBoxParameter2.Text = "";
                    this.richTextBoxInstructions.Text = "";
                    this.pictureBoxActionImage.Image = null;
                    this.textBoxImageFileName.Text = "";
                    this.labelParameter1.Text = global::NorreLia.Properties.Resources.ResourceManager.GetString("TEXT_TO_REPLACE");
                    // Placeholder text; textBoxParameter1_Enter clears it when the box gets focus,
                    // so the user never has to delete it by hand.
                    this.textBoxParameter1.Text = global::NorreLia.Properties.Resources.ResourceManager.GetString("CLICK_HERE_TO_ENTER_TEXT");
                    m_Rule.ActionParameter1.Type = ParameterTypes.TEXT;
                    this.labelParameter2.Text = global::NorreLia.Properties.Resources.ResourceManager.GetString("REPLACE_WITH");
                    m_Rule.ActionParameter2.Type = ParameterTypes.TEXT;
                    this.richTextBoxInstructions.Text = global::NorreLia.Properties.Resources.ResourceManager.GetString("INSTRUCTIONS_REPLACE_TEXT");
                    break;


                case Actions.COLOR_TEXT:
                    this.panelInsertImage.Visible = false;
                    this.pictureBoxActionImage.Visible = false;
                    this.label1.Visible = false;
                    this.panelModifyText.Visible = true;
                    this.textBoxParameter2.Visible = true;
                    this.comboBoxFonts.Visible = false;
                    this.buttonSelectColor.Visible = true;
                    this.labelInstructions.Visible = true;
                    this.richTextBoxInstructions.Visible = true;
                    this.textBoxParameter1.Text = "";
                    this.textBoxParameter2.Text = "";
                    this.richTextBoxInstructions.Text = "";
                    this.pictureBoxActionImage.Image = null;
                    this.textBoxImageFileName.Text = "";
                    this.labelParameter1.Text = global::NorreLia.Properties.Resources.ResourceManager.GetString("TEXT_TO_COLOR");
                    this.textBoxParameter1.Text = global::NorreLia.Properties.Resources.ResourceManager.GetString("CLICK_HERE_TO_ENTER_TEXT");
                    m_Rule.ActionParameter1.Type = ParameterTypes.TEXT;
                    this.labelParameter2.Text = global::NorreLia.Properties.Resources.ResourceManager.GetString("NEW_TEXT_COLOR");
                    // Only the type is set here; the colour value itself arrives later from the
                    // colour dialog handlers, which write it straight into ActionParameter2.
                    m_Rule.ActionParameter2.Type = ParameterTypes.COLOR;
                    richTextBoxInstructions.Text = global::NorreLia.Properties.Resources.ResourceManager.GetString("INSTRUCTIONS_COLOR_TEXT");

                    break;

                case Actions.HIGHLIGHT_TEXT:
                    this.panelInsertImage.Visible = false;
                    this.pictureBoxActionImage.Visible = false;
                    this.label1.Visible = false;
                    this.panelModifyText.Visible = true;
                    this.textBoxParameter2.Visible = true;
                    this.comboBoxFonts.Visible = false;
                    this.buttonSelectColor.Visible = true;
                    this.labelInstructions.Visible = true;
                    this.richTextBoxInstructions.Visible = true;
                    this.textBoxParameter1.Text = "";
                    this.textBoxParameter2.Text = "";
                    this.richTextBoxInstructions.Text = "";
                    this.pictureBoxActionImage.Image = null;
                    this.textBoxImageFileName.Text = "";
                    this.labelParameter1.Text = global::NorreLia.Properties.Resources.ResourceManager.GetString("TEXT_TO_HIGHLIGHT");
                    this.textBoxParameter1.Text = global::NorreLia.Properties.Resources.ResourceManager.GetString("CLICK_HERE_TO_ENTER_TEXT");
                    m_Rule.ActionParameter1.Type = ParameterTypes.TEXT;
                    this.labelParameter2.Text = global::NorreLia.Properties.Resources.ResourceManager.GetString("HIGHLIGHT_COLOR");
                    m_Rule.ActionParameter2.Type = ParameterTypes.COLOR;

                    richTextBoxInstructions.Text = global::NorreLia.Properties.Resources.ResourceManager.GetString("INSTRUCTIONS_HIGHLIGHT_TEXT");
                    break;

                case Actions.CHANGE_FONT:
                    this.panelInsertImage.Visible = false;
                    this.pictureBoxActionImage.Visible = false;
                    this.label1.Visible = false;
                    this.panelModifyText.Visible = true;
                    // textBoxParameter2 and comboBoxFonts overlap in the panel, so the text box is
                    // hidden and the font combo shown further down takes its place.
                    this.textBoxParameter2.Visible = false;
                    this.buttonSelectColor.Visible = false;
                    this.labelInstructions.Visible = true;
                    this.richTextBoxInstructions.Visible = true;
                    this.textBoxParameter1.Text = "";
                    this.textBoxParameter2.Text = "";
                    this.richTextBoxInstructions.Text = "";
                    this.pictureBoxActionImage.Image = null;
                    this.textBoxImageFileName.Text = "";
                    this.labelParameter1.Text = global::NorreLia.Properties.Resources.ResourceManager.GetString("TEXT_TO_CHANGE");
                    this.textBoxParameter1.Text = global::NorreLia.Properties.Resources.ResourceManager.GetString("CLICK_HERE_TO_ENTER_TEXT");
                    m_Rule.ActionParameter1.Type = ParameterTypes.TEXT;
                    this.labelParameter2.Text = global::NorreLia.Properties.Resources.ResourceManager.GetString("NEW_FONT");
                    m_Rule.ActionParameter2.Type = ParameterTypes.FONT;
                    this.comboBoxFonts.Visible = true;
                    this.richTextBoxInstructions.Text = global::NorreLia.Properties.Resources.ResourceManager.GetString("INSTRUCTIONS_CHANGE_FONT");
                    break;
                default:
                    break;
            }
        }

        private void textBoxImageFileName_DoubleClick(object sender, EventArgs e)
        {
            // The read-only file name box doubles as a picker, but only while the rule inserts an
            // image.
            if (m_Rule.Action == Actions.INSERT_IMAGE)
            {
                OpenFileDialog dlg = new OpenFileDialog();
                dlg.Title = global::NorreLia.Properties.Resources.ResourceManager.GetString("SELECT_IMAGE_FILE");
                dlg.Filter = "PNG Images|*.png";
                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    this.textBoxImageFileName.Text = dlg.FileName;
                    m_Rule.ActionParameter2.Type = ParameterTypes.FILENAME;
                    m_Rule.ActionParameter2.Value = dlg.FileName;
                    // The rule loads the picked PNG itself; RefreshDetails then previews whatever
                    // ImageDataB64 holds afterwards.
                    m_Rule.LoadImage(dlg.FileName);
                    RefreshDetails();
                }
            }
        }

        private void textBoxParameter2_DoubleClick(object sender, EventArgs e)
        {
            // A double-click offers the same colour choice as buttonSelectColor, limited to the
            // two colour actions.
            if (m_Rule.Action == Actions.COLOR_TEXT || m_Rule.Action == Actions.HIGHLIGHT_TEXT)
            {
                ColorDialog dlg = new ColorDialog();
                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    Color c = dlg.Color;
                    // Stores the colour as decimal "R,G,B"; pure orange (255,165,0) becomes
                    // "255,165,0".
                    string newRGB = c.R.ToString() + "," + c.G.ToString() + "," + c.B.ToString();
                    textBoxParameter2.Text = newRGB;
                    m_Rule.ActionParameter2.Type = ParameterTypes.COLOR;
                    m_Rule.ActionParameter2.Value = newRGB;
                }
            }
        }

        /// <summary>
        /// Collects the last control values into m_Rule; image paths and colours are already on the
        /// rule because their pickers wrote them there earlier.
        /// </summary>
        private void buttonOk_Click(object sender, EventArgs e)
        {
            m_Rule.RuleName = this.textBoxRuleName.Text;
            foreach (Actions ac in Enum.GetValues(typeof(Actions)))
            {
                // The null check keeps the lookup from failing when no action is selected, in
                // which case m_Rule.Action stays as it was.
                if (comboBoxActions.SelectedItem != null && comboBoxActions.SelectedItem.ToString() == global::NorreLia.Properties.Resources.ResourceManager.GetString(ac.ToString()))
                {
                    m_Rule.Action = ac;
                    break;
                }
            }
            switch (m_Rule.Action)
            {
                case Actions.INSERT_IMAGE:
                    // If no radio button is checked, ActionParameter1 keeps its earlier value; the
                    // image path in ActionParameter2 is not read from any control here.
                    if (radioButtonTop.Checked)
                    {
                        m_Rule.ActionParameter1.Value = Positions.TOP.ToString();
                    }
                    else if (radioButtonBottom.Checked)
                    {
                        m_Rule.ActionParameter1.Value = Positions.BOTTOM.ToString();
                    }
                    else if (radioButtonBackground.Checked)
                    {
                        m_Rule.ActionParameter1.Value = Positions.BACKGROUND.ToString();
                    }

                    break;
                case Actions.REPLACE_TEXT:
                    m_Rule.ActionParameter1.Value = this.textBoxParameter1.Text;
                    m_Rule.ActionParameter2.Value = this.textBoxParameter2.Text;
                    m_Rule.UseWildcardSearch = checkBoxUseWildcards.Checked;
                    break;
                // ActionParameter2 is not copied from textBoxParameter2 here, because the colour
                // handlers already stored the picked value in the rule.
                case Actions.COLOR_TEXT:
                    m_Rule.ActionParameter1.Value = this.textBoxParameter1.Text;
                    m_Rule.UseWildcardSearch = checkBoxUseWildcards.Checked;
                    break;
                case Actions.HIGHLIGHT_TEXT:
                    m_Rule.ActionParameter1.Value = this.textBoxParameter1.Text;
                    m_Rule.UseWildcardSearch = checkBoxUseWildcards.Checked;
                    break;
                case Actions.CHANGE_FONT:
                    m_Rule.ActionParameter1.Value = this.textBoxParameter1.Text;
                    // The font combo's text, not its index, becomes the stored font name, so typed
                    // text is kept as entered.
                    m_Rule.ActionParameter2.Value = this.comboBoxFonts.Text;
                    m_Rule.UseWildcardSearch = checkBoxUseWildcards.Checked;
                    break;
                case Actions.NONE:
                    break;
                default:
                    break;
            }
            // On failure, LastErrorMessage is used as a resource key for the localized message,
            // and the dialog stays open so the user can correct the input.
            if (!m_Rule.Validate())
            {
                MessageBox.Show("Input error: " + global::NorreLia.Properties.Resources.ResourceManager.GetString(m_Rule.LastErrorMessage));
                return;
            }
            // Setting DialogResult before Close is what tells the caller that m_Rule passed
            // validation.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        /// <summary>
        /// No action check here, since the button is only made visible for COLOR_TEXT and
        /// HIGHLIGHT_TEXT.
        /// </summary>
        private void buttonSelectColor_Click(object sender, EventArgs e)
        {
            ColorDialog dlg = new ColorDialog();
            if (dlg.ShowDialog(this) == DialogResult.OK)
            {
                Color c = dlg.Color;
                string newRGB = c.R.ToString() + "," + c.G.ToString() + "," + c.B.ToString();
                textBoxParameter2.Text = newRGB;
                m_Rule.ActionParameter2.Type = ParameterTypes.COLOR;
                m_Rule.ActionParameter2.Value = newRGB;
            }
        }

        /// <summary>
        /// The box shows m_Rule.ImageName after loading, rather than the full path as the
        /// double-click picker does.
        /// </summary>
        private void buttonSelectImageFile_Click(object sender, EventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Title = global::NorreLia.Properties.Resources.ResourceManager.GetString("SELECT_IMAGE_FILE");
            dlg.Filter = "PNG Images|*.png";
            if (dlg.ShowDialog(this) == DialogResult.OK)
            {
                m_Rule.ActionParameter2.Type = ParameterTypes.FILENAME;
                m_Rule.ActionParameter2.Value = dlg.FileName;
                m_Rule.LoadImage(dlg.FileName);
                this.textBoxImageFileName.Text = m_Rule.ImageName;
            }
            // Runs even when the dialog is cancelled, which simply repaints the current image.
            RefreshDetails();
        }

        /// <summary>
        /// Decodes the rule's Base64 image into the preview and writes its size into label1; a 640
        /// by 200 image shows "640 x 200 pixels".
        /// </summary>
        private void RefreshDetails()
        {
            try
            {
                if (m_Rule.ImageDataB64 != "")
                {
                    byte[] bitmapData = Convert.FromBase64String(m_Rule.ImageDataB64);

                    // The bitmap reads its stream for as long as it lives, so the stream stays
                    // open.
                    MemoryStream stream = new MemoryStream(bitmapData);
                    Image imageToInsert = new Bitmap(stream);
                    pictureBoxActionImage.Image = imageToInsert;
                    this.label1.Text = imageToInsert.Width + " x " + imageToInsert.Height + " pixels";
                }
                else
                {
                    // With no image data only the picture is cleared, so label1 keeps its previous
                    // text.
                    pictureBoxActionImage.Image = null;
                }
            }
            catch
            {
                //Error displaying image - could be becaused it wasn't set yet.
                pictureBoxActionImage.Image = null;
                // A decoding failure clears both the preview and the size text.
                label1.Text = "";
            }
        }

        /// <summary>
        /// Clears the placeholder the selection handler puts in the box, but leaves any text the
        /// user typed.
        /// </summary>
        private void textBoxParameter1_Enter(object sender, EventArgs e)
        {
            // The reset only fires when the text is the CLICK_HERE_TO_ENTER_TEXT placeholder.
            if (textBoxParameter1.Text == global::NorreLia.Properties.Resources.ResourceManager.GetString("CLICK_HERE_TO_ENTER_TEXT"))
            {
                textBoxParameter1.Text = "";
                textBoxParameter1.Focus();
            }
        }

        /// <summary>
        /// Picks a stored label image and adjusts its file name to the configured printer
        /// resolution before loading it.
        /// </summary>
        private void buttonLibrary_Click(object sender, EventArgs e)
        {
            FormSecondaryLabelBox dlg = new FormSecondaryLabelBox();
            if (dlg.ShowDialog(this) == DialogResult.OK)
            {
                int res = Configuration.Instance.PrinterResolution;
                // Every "200" in the path is replaced, so at a resolution of 300, "label_200.png"
                // becomes "label_300.png".
                string fileToLoad = dlg.FileName.Replace("200", res.ToString());

                m_Rule.ActionParameter2.Type = ParameterTypes.FILENAME;
                m_Rule.ActionParameter2.Value = fileToLoad;
                m_Rule.LoadImage(fileToLoad);
                this.textBoxImageFileName.Text = m_Rule.ImageName;
            }
            // The library dialog is disposed whether or not a file was picked, and the preview is
            // then refreshed from the rule.
            dlg.Dispose();
            RefreshDetails();
        }
    }
}
