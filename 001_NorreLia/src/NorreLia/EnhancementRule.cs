/*
 * Describes one rule: a main action such as inserting an image or colouring or highlighting text,
 * with two parameters. It can also carry an alternate action with its own conditions, operator,
 * parameters and image. Image bytes are kept as Base64 text, together with the file name and pixel
 * size, so they travel inside the JSON. Setters raise IsChanged and call the shared callback, and
 * the getter latches from the two main action parameters only. The four parameter-validity
 * properties and Validate all write the same LastErrorMessage, so whichever ran last decides its
 * text.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Newtonsoft.Json;

namespace NorreLia
{
    public class EnhancementRule
    {
        #region Private Data
        private string m_ruleName;
        private bool m_UseWildcardSearch;
        private Actions m_action;
        private Actions m_alternateAction;
        private Parameter m_actionParameter1;
        private Parameter m_actionParameter2;
        private bool m_alternateActionExists;
        private LogicalOperators m_alternateActionConditionsOperator;
        public bool m_alternateUseWildcardSearch;
        private Parameter m_alternateActionParameter1;
        private Parameter m_alternateActionParameter2;
        private DataChangedDelegate m_dataChangedMethod;

        /// <summary>
        /// Holds only the file name without its folder. ImageDataB64 holds the PNG produced by
        /// LoadImage after scaling to the label width.
        /// </summary>
        public String ImageName = "";
        public String PrinterImageName = "";
        public String ImageDataB64 = "";

        /// <summary>
        /// Filled by LoadAlternateImage with the original file's bytes, not scaled and not
        /// re-encoded.
        /// </summary>
        public String AlternateImageName = "";
        public String AlternatePrinterImageName = "";
        public String AlternateImageDataB64 = "";

        /// <summary>
        /// True after Clear, and false once the Action or AlternateAction setter changes a value.
        /// Clear writes the action fields directly, so it leaves this true. It is not stored in
        /// JSON.
        /// </summary>
        [JsonIgnore]
        public bool IsEmpty = true;

        /// <summary>
        /// A plain List, so conditions added here get no callback from the rule, and the rule's
        /// IsChanged does not look at them.
        /// </summary>
        public List<EnhancementCondition> AlternateActionConditions;
        public Size ImageSize;
        public Size AlternateImageSize;

        private string m_lastErrorMessage = "";
        private bool m_isChanged = true;
        #endregion

        #region Public Properties
        /// <summary>
        /// Forwards the delegate only to the two main action parameters. The alternate parameters
        /// get it only when Clear creates them.
        /// </summary>
        [JsonIgnore]
        public DataChangedDelegate DataChangedMethod 
        {
            get => m_dataChangedMethod;
            set
            {
                m_dataChangedMethod = value;
                if (ActionParameter1 != null) ActionParameter1.DataChangedMethod = value;
                if (ActionParameter2 != null) ActionParameter2.DataChangedMethod = value;
            }
        }

        public string RuleName
        {
            get => m_ruleName;
            set
            {
                if (m_ruleName != value)
                {
                    m_ruleName = value;
                    IsChanged = true;
                }
            }
        }

        public bool UseWildcardSearch
        { 
            get => m_UseWildcardSearch;
            set
            {
                if (m_UseWildcardSearch != value)
                {
                    m_UseWildcardSearch = value;
                    IsChanged = true;
                }
            }
        }

        public bool AlternateActionExists
        {
            get => m_alternateActionExists;
            set
            {
                if (m_alternateActionExists != value)
                {
                    m_alternateActionExists = value;
                    IsChanged = true;
                }
            }
        }

        public LogicalOperators AlternateActionConditionsOperator
        {
            get => m_alternateActionConditionsOperator;
            set
            {
                if (m_alternateActionConditionsOperator != value)
                {
                    m_alternateActionConditionsOperator = value;
                    IsChanged = true;
                }
            }
        }

        public bool AlternateUseWildcardSearch
        {
            get => m_alternateUseWildcardSearch;
            set
            {
                if (m_alternateUseWildcardSearch != value)
                {
                    m_alternateUseWildcardSearch = value;
                    IsChanged = true;
                }
            }
        }

        public Actions Action
        {
            get => m_action;
            set
            {
                if (m_action != value)
                {
                    m_action = value;
                    IsEmpty = false;
                    IsChanged = true;
                }
            }
        }

        public Actions AlternateAction
        {
            get => m_alternateAction;
            set
            {
                if (m_alternateAction != value)
                {
                    m_alternateAction = value;
                    IsEmpty = false;
                    IsChanged = true;
                }
            }
        }

        public Parameter ActionParameter1
        {
            get => m_actionParameter1;
            set
            {
                if (m_actionParameter1 != value)
                {
                    m_actionParameter1 = value;
                    IsChanged = true;
                }
            }
        }

        /// <summary>
        /// Reading this property also sets LastErrorMessage: it clears it on success and sets
        /// TEXT_CANNOT_BE_EMPTY for empty text. NONE and INSERT_IMAGE always pass. Any action not
        /// listed returns false and leaves the message unchanged.
        /// </summary>
        [JsonIgnore]
        public bool ActionParameter1Valid
        {
            get
            {
                bool ret = false;
                switch(m_action)
                {
                    case Actions.NONE:
                        ret = true;
                        break;

                    case Actions.INSERT_IMAGE:
                        ret = true;
                        break;

                    case Actions.COLOR_TEXT:
                    case Actions.HIGHLIGHT_TEXT:
                        ret = !String.IsNullOrEmpty(m_actionParameter1.Value);
                        if (!ret)
                        {
                            m_lastErrorMessage = "TEXT_CANNOT_BE_EMPTY";
                        }
                        else
                        {
                            m_lastErrorMessage = "";
                        }
                        break;
                }

                return ret;
            }
        }

        public Parameter ActionParameter2
        {
            get => m_actionParameter2;
            set
            {
                if (m_actionParameter2 != value)
                {
                    m_actionParameter2 = value;
                    IsChanged = true;
                }
            }
        }

        /// <summary>
        /// For INSERT_IMAGE the second parameter must be non-empty. For the text actions it must
        /// pass Tools.IsValidRGB, otherwise the message becomes MUST_BE_RGB_COLOR_STRING. Like the
        /// first check, reading it overwrites LastErrorMessage.
        /// </summary>
        [JsonIgnore]
        public bool ActionParameter2Valid
        {
            get
            {
                bool ret = false;
                switch (m_action)
                {
                    case Actions.NONE:
                        ret = true;
                        break;

                    case Actions.INSERT_IMAGE:
                        ret = !String.IsNullOrEmpty(m_actionParameter2.Value);
                        if (!ret)
                        {
                            m_lastErrorMessage = "TEXT_CANNOT_BE_EMPTY";
                        }
                        else
                        {
                            m_lastErrorMessage = "";
                        }
                        break;

                    case Actions.COLOR_TEXT:
                    case Actions.HIGHLIGHT_TEXT:
                        ret = Tools.IsValidRGB(m_actionParameter2.Value);
                        if (!ret)
                        {
                            m_lastErrorMessage = "MUST_BE_RGB_COLOR_STRING";
                        }
                        else
                        {
                            m_lastErrorMessage = "";
                        }
                        break;
                }

                return ret;
            }
        }

        public Parameter AlternateActionParameter1
        {
            get => m_alternateActionParameter1;
            set
            {
                if (m_alternateActionParameter1 != value)
                {
                    m_alternateActionParameter1 = value;
                    IsChanged = true;
                }
            }
        }

        /// <summary>
        /// Same rules as ActionParameter1Valid, applied to the alternate action and its first
        /// parameter.
        /// </summary>
        [JsonIgnore]
        public bool AlternateActionParameter1Valid
        {
            get
            {
                bool ret = false;
                switch (m_alternateAction)
                {
                    case Actions.NONE:
                        ret = true;
                        break;

                    case Actions.INSERT_IMAGE:
                        ret = true;
                        break;

                    case Actions.COLOR_TEXT:
                    case Actions.HIGHLIGHT_TEXT:
                        ret = !String.IsNullOrEmpty(m_alternateActionParameter1.Value);
                        if (!ret)
                        {
                            m_lastErrorMessage = "TEXT_CANNOT_BE_EMPTY";
                        }
                        else
                        {
                            m_lastErrorMessage = "";
                        }
                        break;
                }

                return ret;
            }
        }

        public Parameter AlternateActionParameter2
        {
            get => m_alternateActionParameter2;
            set
            {
                if (m_alternateActionParameter2 != value)
                {
                    m_alternateActionParameter2 = value;
                    IsChanged = true;
                }
            }
        }

        /// <summary>
        /// Same rules as ActionParameter2Valid, applied to the alternate action and its second
        /// parameter.
        /// </summary>
        [JsonIgnore]
        public bool AlternateActionParameter2Valid
        {
            get
            {
                bool ret = false;
                switch (m_alternateAction)
                {
                    case Actions.NONE:
                        ret = true;
                        break;

                    case Actions.INSERT_IMAGE:
                        ret = !String.IsNullOrEmpty(m_alternateActionParameter2.Value);
                        if (!ret)
                        {
                            m_lastErrorMessage = "TEXT_CANNOT_BE_EMPTY";
                        }
                        else
                        {
                            m_lastErrorMessage = "";
                        }
                        break;

                    case Actions.COLOR_TEXT:
                    case Actions.HIGHLIGHT_TEXT:
                        ret = Tools.IsValidRGB(m_alternateActionParameter2.Value);
                        if (!ret)
                        {
                            m_lastErrorMessage = "MUST_BE_RGB_COLOR_STRING";
                        }
                        else
                        {
                            m_lastErrorMessage = "";
                        }
                        break;
                }

                return ret;
            }
        }

        [JsonIgnore]
        public string LastErrorMessage { get => m_lastErrorMessage; }

        /// <summary>
        /// Latches only from the main action parameters. Alternate parameters and alternate
        /// conditions do not set it.
        /// </summary>
        [JsonIgnore]
        public bool IsChanged
        {
            get
            {
                if (m_actionParameter1.IsChanged)
                    m_isChanged = true;
                if (m_actionParameter2.IsChanged)
                    m_isChanged = true;
                return m_isChanged; 
            }
            set 
            { 
                m_isChanged = value; 
                if (value && DataChangedMethod != null)
                    DataChangedMethod.Invoke();
            }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// The list must exist before Clear, which empties it. The default alternate condition is
        /// added afterwards, so a new rule always has exactly one. The name is set while the
        /// callback is still null, so that change calls nothing. Clear's parameter setters then
        /// call the callback once it is present.
        /// </summary>
        public EnhancementRule(string name, DataChangedDelegate dataChangedMethod)
        {
            RuleName = name;
            DataChangedMethod = dataChangedMethod;
            AlternateActionConditions = new List<EnhancementCondition>();
            Clear();
            EnhancementCondition alternateActionCondition = new EnhancementCondition(DataChangedMethod);
            AlternateActionConditions.Add(alternateActionCondition);
        }
        #endregion

        #region Utility Methods
        /// <summary>
        /// Resets to an INSERT_IMAGE main action and a NONE alternate action, and replaces all four
        /// parameters with fresh ones, which raises IsChanged. The image fields and sizes are left
        /// as they were. Called on an existing rule, it also removes every alternate condition.
        /// </summary>
        public void Clear()
        {
            IsEmpty = true;

            m_action = Actions.INSERT_IMAGE;
            ActionParameter1 = new Parameter(DataChangedMethod);
            ActionParameter2 = new Parameter(DataChangedMethod);

            AlternateActionExists = false;
            AlternateActionConditions.Clear();
            m_alternateAction = Actions.NONE;
            AlternateActionParameter1 = new Parameter(DataChangedMethod);
            AlternateActionParameter2 = new Parameter(DataChangedMethod);
        }

        /// <summary>
        /// Returns 0 on success and -1 on any failure, with the image data cleared. ImageName is
        /// set before scaling, so a later failure leaves the new name with empty data. On failure
        /// ImageSize keeps its previous value. Path.GetTempFileName already creates the file, so it
        /// is deleted on both paths.
        /// </summary>
        public int LoadImage(string fileName)
        {
            int ret = 0;
            string tempFile = Path.GetTempFileName();
            try
            {
                Image img = Image.FromFile(fileName);
                ImageName = Path.GetFileName(fileName);

                // The border is 5% of the printer dpi, that is, 0.05 inch. With 200 dpi and a 4.0
                // inch label: the border is (int)10 = 10, the target width is 800 - 10 = 790
                // pixels, and an image 1580 pixels wide gets a scale factor of 0.5.
                int borderPixelsWidth = (int)(Configuration.Instance.PrinterResolution * 0.05);
                double scaleFactor = (Configuration.Instance.PrinterResolution * Configuration.Instance.LabelWidth - borderPixelsWidth) / img.Width;

                Image scaledImage = Tools.ScaleImage(img, scaleFactor);

                ImageSize = new Size(scaledImage.Width, scaledImage.Height);
                scaledImage.Save(tempFile, ImageFormat.Png);
                scaledImage.Dispose();
                img.Dispose();

                ImageDataB64 = Convert.ToBase64String(File.ReadAllBytes(tempFile));
                File.Delete(tempFile);
            }
            catch
            {
                ImageDataB64 = "";
                ret = -1;
                // The temp file is removed on failure too.
                File.Delete(tempFile);

            }
            return ret;
        }

        /// <summary>
        /// Records the original pixel size and stores the file's own bytes. The Image is disposed
        /// before the file is read, which releases the lock Image.FromFile keeps on the file.
        /// Returns -1 and clears the data on failure.
        /// </summary>
        public int LoadAlternateImage(string fileName)
        {
            int ret = 0;
            try
            {
                Image img = Image.FromFile(fileName);
                AlternateImageSize = new Size(img.Width, img.Height);
                img.Dispose();
                AlternateImageName = Path.GetFileName(fileName);
                AlternateImageDataB64 = Convert.ToBase64String(File.ReadAllBytes(fileName));
            }
            catch
            {
                AlternateImageDataB64 = "";
                ret = -1;
            }
            return ret;
        }

        /// <summary>
        /// Copies the name, the main action with its parameters, the wildcard flag and the main
        /// image. The alternate action, its parameters, conditions and image are left as they were.
        /// A differing action clears IsEmpty through the Action setter.
        /// </summary>
        public void CopyFrom(EnhancementRule rule)
        {
            RuleName = rule.RuleName;
            Action = rule.Action;
            ActionParameter1.CopyFrom(rule.ActionParameter1);
            ActionParameter2.CopyFrom(rule.ActionParameter2);
            UseWildcardSearch = rule.UseWildcardSearch;
            ImageName = rule.ImageName;
            PrinterImageName = rule.PrinterImageName;
            ImageDataB64 = rule.ImageDataB64;
            ImageSize = rule.ImageSize;
        }

        /// <summary>
        /// The main parameter flags must be cleared as well, or the next read of IsChanged would
        /// latch true again.
        /// </summary>
        public void ResetChangedFlag()
        {
            IsChanged = false;
            ActionParameter1.ResetChangedFlag();
            ActionParameter2.ResetChangedFlag();
        }

        /// <summary>
        /// Only the name and the main action are checked here; the alternate action is not. Any
        /// action other than the three listed passes once the name is set. For INSERT_IMAGE the
        /// checks run in this order: both parameters, then a positive width and height, then
        /// non-empty Base64 data. A second-parameter failure is reported as IMAGE_NOT_SELECTED
        /// instead of the parameter's own message.
        /// </summary>
        public bool Validate()
        {
            if (String.IsNullOrEmpty(m_ruleName))
            {
                m_lastErrorMessage = "RULENAME_CANNOT_BE_EMPTY";
                return false;
            }

            switch (m_action)
            {
                case Actions.INSERT_IMAGE:
                    if (!m_actionParameter1.Validate())
                    {
                        m_lastErrorMessage = m_actionParameter1.LastErrorMessage;
                        return false;
                    }
                    if (!m_actionParameter2.Validate())
                    {
                        m_lastErrorMessage = "IMAGE_NOT_SELECTED";
                        return false;
                    }
                    if (ImageSize.Width <= 0 || ImageSize.Height <= 0)
                    {
                        m_lastErrorMessage = "IMAGESIZE_CANNOT_BE_0";
                        return false;
                    }
                    if (String.IsNullOrEmpty(ImageDataB64))
                    {
                        m_lastErrorMessage = "NO_IMAGE_DATA";
                        return false;
                    }
                    break;

                case Actions.COLOR_TEXT:
                case Actions.HIGHLIGHT_TEXT:
                    if (!m_actionParameter1.Validate())
                    {
                        m_lastErrorMessage = m_actionParameter1.LastErrorMessage;
                        return false;
                    }
                    if (!m_actionParameter2.Validate())
                    {
                        m_lastErrorMessage = m_actionParameter2.LastErrorMessage;
                        return false;
                    }
                    break;
            }

            return true;
        }

        public bool ValidateRuleName()
        {
            if (String.IsNullOrEmpty(m_ruleName))
            {
                m_lastErrorMessage = "RULENAME_CANNOT_BE_EMPTY";
                return false;
            }
            return true;
        }

        /// <summary>
        /// A rule converted to text shows only its name.
        /// </summary>
        public override string ToString()
        {
            return RuleName;
        }
        #endregion
    }
}
