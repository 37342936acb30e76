using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.IO;
using System.Text.RegularExpressions;
using System.Drawing;

namespace NorreLia
{
    /// <summary>
    /// Applies one enhancement group's rules to a raw label job. Holds per-job state, so one
    /// instance should process one job at a time.
    /// </summary>
    class EnhancementProcessor
    {
        private EnhancementGroup m_CurrentGroup;
        /// <summary>
        /// Filled by image rules during ProcessData and cleared at the start of each call.
        /// </summary>
        private List<ImageOnLabel> m_ImageList = new List<ImageOnLabel>();
        private Configuration m_Config = Configuration.Instance;

        public EnhancementProcessor(EnhancementGroup group)
        {
            m_CurrentGroup = group;
        }

        /// <summary>
        /// This function is used to process every command and data sent to the printer
        /// It can be used to intercept these commands and modify their content
        /// Arguments:
        ///     data is the incoming data
        /// Return value is the data to be printed instead of incoming data
        /// This function may also take other actions on receiving the data 
        /// </summary>
        /// <param name="data">incoming data from windows spooler</param>
        /// <returns>modified data</returns>
        public byte[] ProcessData(byte[] data)
        {
            byte[] newData = null;

            // Clear loaded images
            m_ImageList.Clear();

            // Ignore ^id command because it removes loaded graphics from storage
            // and was most likely used by Horizon or Rocket Launcher utilities for saving memory
            // Additionally, Mivolix printer cannot store a lot of images, so memory must have been freed constantly.
            // src/target: "^IDR:DWA.GRF^FS" remove this
            data = RemoveDeleteImagesCommand(data);

            // Remove graphics size/resolution commands because they sometimes
            // fail with the Mivolix printer and are unnecessary
            // src/target: "^LL1181^FS"
            // src/target: "^PW830^FS"
            // src/target: "^S(CLR,Z,600^S(CLR,C,600^S(CLR,Y,600^S(CLR,M,D^S(CLS,L,1181"
            data = RemoveResolutionAndSizeCommands(data);

            // Check whether label contains image commands at all
            byte[] foString = Encoding.ASCII.GetBytes("^FO");
            byte[] imString = Encoding.ASCII.GetBytes("^IM");
            byte[] ilString = Encoding.ASCII.GetBytes("^IL");
            // A label with none of these commands skips label sizing, conditions and rules, and
            // goes out with only the removals above.
            if (Tools.IndexOf(data, foString, 0) < 0 &&
                Tools.IndexOf(data, imString, 0) < 0 &&
                Tools.IndexOf(data, ilString, 0) < 0)
            {
                return data;
            }

            // Insert label size, because sometimes the web generated label does not have this setup
            data = InsertLabelSize(data);

            // Every label must start with "^FO0,0" command, insert it if it is missing
            data = InsertMissingFO(data);

            //=================================
            // Label type and rule verification
            // Check whether this group applies to this label type and conditions are satisfied
            if (!CheckAllConditions(m_CurrentGroup.GroupConditions, m_CurrentGroup.GroupConditionsOperator, data))
            {
                return data;
            }

            //=================================
            // Work on the label
            // Perform actions on the label
            foreach (EnhancementRule rule in m_CurrentGroup)
            {
                int index = 0;
                int matchedCount = 0;
                bool textNotFound = false;
                List<CustomMatch> matchingImageCommands = null;
                int matchIndex = 0;
                // Net byte growth from edits made so far under this rule. Wildcard match positions
                // are computed once on the unedited data, so this is added to each to find where
                // the match now sits; for example, replacing a 5-byte match with 8 bytes moves
                // every later match 3 bytes to the right.
                int indexShift = 0;

                while (!textNotFound)
                {
                    if (rule.Action != Actions.INSERT_IMAGE)
                    {
                        if (!rule.UseWildcardSearch)
                        {
                            string matchingText = rule.ActionParameter1.Value;
                            // The search resumes at index + matchedCount so it starts after the
                            // previous hit. After a replace, matchedCount holds the replacement
                            // length, so replacing "A" with "AA" skips the inserted text instead
                            // of matching it again forever.
                            index = Tools.FindText(data, matchingText, index + matchedCount);
                            matchedCount = matchingText.Length;
                            if (index < 0)
                            {
                                // Rule not applied!
                                // No matching text found
                                textNotFound = true;
                            }
                        }
                        else
                        {
                            // Find all matching text in separate image commands

                            // Collect all Field Data from Image Commands
                            if (matchingImageCommands == null)
                            {
                                // Matches for the whole label are collected once per rule. Later
                                // loop passes only advance matchIndex and never search again.
                                var splitter = Tools.SplitWithDelimiter(Encoding.ASCII.GetString(data), "^FS");
                                // Remember all start addresses of found image commands
                                int[] imageCommandStart = new int[splitter.Length];
                                imageCommandStart[0] = 0;
                                for (int i = 0; i < splitter.Length - 1; i++)
                                {
                                    // Start offsets are running sums of piece lengths. Pieces of
                                    // length 10 and 7 give starts 0, 10 and 17. These equal byte
                                    // positions in data only while the pieces joined back together
                                    // reproduce the decoded string exactly.
                                    imageCommandStart[i + 1] = imageCommandStart[i] + splitter[i].Length;
                                }

                                string searchPattern = rule.ActionParameter1.Value;
                                matchingImageCommands = new List<CustomMatch>();

                                for (int i = 0; i < splitter.Length; i++)
                                {
                                    // Seek fields as descriptors
                                    string searchString = Tools.GetSubString2(splitter[i], "^FD", "^FS");
                                    int matchOffset = splitter[i].IndexOf("^FD") + "^FD".Length;
                                    if (searchString == "")
                                    {
                                        // Seek fields as variables
                                        searchString = Tools.GetSubString2(splitter[i], "^FV", "^FS");
                                        matchOffset = splitter[i].IndexOf("^FV") + "^FV".Length;
                                    }
                                    if (!String.IsNullOrEmpty(searchString))
                                    {
                                        Match m = Tools.FindMatch(searchString, searchPattern);
                                        if (m.Success)
                                        {
                                            // Absolute position = start of the piece + position
                                            // just after "^FD" or "^FV" + offset of the match
                                            // inside the field text. Only the first match in each
                                            // field is recorded.
                                            CustomMatch customMatch = new CustomMatch(m, imageCommandStart[i] + matchOffset + m.Index);
                                            matchingImageCommands.Add(customMatch);
                                        }
                                    }
                                }

                                matchIndex = 0;
                            }
                            else
                            {
                                matchIndex++;
                            }
                            // When matches run out, or there never were any, index becomes -1, so
                            // the action below does nothing and the loop ends.
                            if (matchingImageCommands != null && matchIndex < matchingImageCommands.Count)
                            {
                                // Continue with the next match
                                index = matchingImageCommands[matchIndex].AbsoluteIndex + indexShift;
                                matchedCount = matchingImageCommands[matchIndex].OriginalMatch.Length;
                            }
                            else
                            {
                                // No more matches
                                index = -1;
                                matchedCount = 0;
                                textNotFound = true;
                            }
                        }
                    }
                    else
                    {
                        // An image rule needs no text match, so it runs exactly once per job.
                        textNotFound = true;
                    }

                    switch (rule.Action)
                    {
                        //==================================
                        // Image
                        case Actions.INSERT_IMAGE:
                            // Add image command
                            if (!String.IsNullOrEmpty(rule.ActionParameter2.Value))  // if image selection exists
                            {
                                Positions position;
                                Enum.TryParse<Positions>(rule.ActionParameter1.Value, out position);
                                ImageOnLabel imageOnLabel = new ImageOnLabel(rule.PrinterImageName, rule.ImageSize.Width, rule.ImageSize.Height, position);
                                m_ImageList.Add(imageOnLabel);
                            }
                            break;
                        //==================================
                        // Text change
                        case Actions.REPLACE_TEXT:
                            if (index > -1)
                            {
                                // Replace text (match) with this string
                                byte[] replaceBytes = Encoding.ASCII.GetBytes(rule.ActionParameter2.Value);

                                // Calculate total change index
                                indexShift = indexShift - matchedCount + replaceBytes.Length;

                                // Modify the original data, replacing text
                                newData = new byte[data.Length - matchedCount + replaceBytes.Length];
                                Array.Copy(data, newData, index);
                                Array.Copy(replaceBytes, 0, newData, index, replaceBytes.Length);
                                Array.Copy(data, index + matchedCount, newData, index + replaceBytes.Length, data.Length - (index + matchedCount));

                                // The next literal search then starts right after the inserted
                                // replacement.
                                matchedCount = replaceBytes.Length;
                            }
                            break;
                        //==================================
                        // Color text
                        case Actions.COLOR_TEXT:
                            if (index > -1)
                            {
                                try
                                {
                                    // Action parameter 2 is a string: "255,0,0"
                                    // convert it to RGB
                                    string[] rgb = null;
                                    string colorString = rule.ActionParameter2.Value;
                                    // With fewer than two commas the value is taken as a colour
                                    // name and looked up, upper-cased, in the resource strings. An
                                    // unknown name leaves rgb null, so the text is left
                                    // uncoloured.
                                    if (colorString.Count(c => c == ',') < 2)
                                    {
                                        // First check whether the user has used a color predefined inside resource file strings
                                        string predefinedColorString = NorreLia.Properties.Resources.ResourceManager.GetString(colorString.ToUpper());
                                        if (predefinedColorString != null && predefinedColorString.Count(c => c == ',') >= 2)
                                        {
                                            rgb = predefinedColorString.Split(',');
                                        }
                                    }
                                    else
                                    {
                                        // Color defined as comma separated values
                                        rgb = colorString.Split(','); // split "255, 128, 0" into array
                                    }

                                    // If valid RGB array
                                    if (rgb != null && rgb.Length >= 3)
                                    {
                                        // Scan from our position backwards until you find "^FD" or "^FV"
                                        int colorCommandIndex = 0;
                                        // Walks back from the match to the nearest "^FD" or "^FV"
                                        // that owns the text. If neither is found,
                                        // colorCommandIndex stays 0 and the command is inserted at
                                        // the start of the data.
                                        for (int i = index; i >= 0; i--)
                                        {
                                            if (data[i] == '^' && data[i + 1] == 'F')
                                            {
                                                if (data[i + 2] == 'D' || data[i + 2] == 'V')
                                                {
                                                    colorCommandIndex = i;
                                                    break;
                                                }
                                            }
                                        }

                                        // Find out whether the text is not part of a bar code -> if "^B" command not found
                                        bool canInsertNewColorCommand = true;
                                        // Stops at the field's "^FO". A "^B" met first means the
                                        // text belongs to a bar code, and bar code data is not
                                        // coloured.
                                        for (int i = colorCommandIndex; i >= 0; i--)
                                        {
                                            if (data[i] == '^' && data[i + 1] == 'F' && data[i + 2] == 'O')
                                            {
                                                break;  // Positive: back the starting ^FO command -> insert
                                            }
                                            else if (data[i] == '^' && data[i + 1] == 'B')
                                            {
                                                canInsertNewColorCommand = false;  // Negative: bar code command -> do not color
                                                break;
                                            }
                                        }

                                        if (canInsertNewColorCommand)
                                        {
                                            // Scan a little further for existing ^F( Color Commands
                                            // extract the background color and delete old command
                                            string[] backGroundColor = new string[] { "255", "255", "255", "255" };
                                            for (int i = colorCommandIndex; i >= 0; i--)
                                            {
                                                if (data[i] == '^' && data[i + 1] == 'F' && data[i + 2] == 'O')
                                                {
                                                    break;  // No more ^FD or ^FV commands
                                                }
                                                // detect existing ^F( Color Commands
                                                if (data[i] == '^' && data[i + 1] == 'F' && data[i + 2] == '(' && data[i + 3] == 'C')
                                                {
                                                    // The old command is taken to run from "^F(C" up to
                                                    // the "^FD"/"^FV", so everything between them is
                                                    // removed along with it.
                                                    int commandLength = colorCommandIndex - i;
                                                    byte[] oldColorCommand = new byte[commandLength];
                                                    Array.Copy(data, i, oldColorCommand, 0, commandLength);

                                                    // extract colors
                                                    string[] extractedBackColor = Tools.extractBackgroundColor(oldColorCommand);
                                                    if (extractedBackColor.Length >= 4)
                                                    {
                                                        backGroundColor[0] = extractedBackColor[0];
                                                        backGroundColor[1] = extractedBackColor[1];
                                                        backGroundColor[2] = extractedBackColor[2];
                                                        backGroundColor[3] = extractedBackColor[3];
                                                    }

                                                    // remove command
                                                    newData = new byte[data.Length - commandLength];
                                                    Array.Copy(data, 0, newData, 0, i);
                                                    Array.Copy(data, i + commandLength, newData, i, data.Length - i - commandLength);
                                                    data = newData;

                                                    // adjust indexes bacause command has been removed
                                                    colorCommandIndex -= commandLength;
                                                    index -= commandLength;
                                                    indexShift -= commandLength;
                                                    break;
                                                }
                                            }

                                            // Insert the color command right before the "^FD" or "^FV" command
                                            string colorCommand = "^F(C" + rgb[0] + "," + rgb[1] + "," + rgb[2] + ",255,N," + backGroundColor[0] + "," + backGroundColor[1] + "," + backGroundColor[2] + "," + backGroundColor[3] + ", N";
                                            byte[] cmdBytes = Encoding.ASCII.GetBytes(colorCommand);

                                            // Insert command before
                                            indexShift += cmdBytes.Length;
                                            newData = new byte[data.Length + cmdBytes.Length];
                                            Array.Copy(data, newData, colorCommandIndex);
                                            Array.Copy(cmdBytes, 0, newData, colorCommandIndex, cmdBytes.Length);
                                            Array.Copy(data, colorCommandIndex, newData, colorCommandIndex + cmdBytes.Length, data.Length - colorCommandIndex);

                                            // adjust text index
                                            matchedCount += cmdBytes.Length;
                                        }
                                    }
                                }
                                // A partly built copy from a failed edit does not replace the label data.
                                catch (Exception) { newData = null; }
                            }
                            break;
                        //==================================
                        // Highlight text
                        case Actions.HIGHLIGHT_TEXT:
                            if (index > -1)
                            {
                                try
                                {
                                    // Action parameter 2 is a string: "255,0,0"
                                    // convert it to RGB
                                    string[] rgb = null;
                                    string colorString = rule.ActionParameter2.Value;
                                    if (colorString.Count(c => c == ',') < 2)
                                    {
                                        // First check whether the user has used a color predefined inside resource file strings
                                        string predefinedColorString = NorreLia.Properties.Resources.ResourceManager.GetString(colorString.ToUpper());
                                        if (predefinedColorString != null && predefinedColorString.Count(c => c == ',') >= 2)
                                        {
                                            rgb = predefinedColorString.Split(',');
                                        }
                                    }
                                    else
                                    {
                                        // Color defined as comma separated values
                                        rgb = colorString.Split(','); // split "255, 128, 0" into array
                                    }

                                    // If valid RGB array
                                    if (rgb != null && rgb.Length >= 3)
                                    {
                                        // Scan from our position backwards until you find "^FD" or "^FV"
                                        int colorCommandIndex = 0;
                                        for (int i = index; i >= 0; i--)
                                        {
                                            if (data[i] == '^' && data[i + 1] == 'F')
                                            {
                                                if (data[i + 2] == 'D' || data[i + 2] == 'V')
                                                {
                                                    colorCommandIndex = i;
                                                    break;
                                                }
                                            }
                                        }

                                        // Find out whether the text is not part of a bar code -> if "^B" command not found
                                        bool canInsertNewColorCommand = true;
                                        // Searching back from the match rather than from "^FD"
                                        // gives the same answer inside one field, because "^FD"
                                        // lies between the match and "^FO".
                                        for (int i = index; i >= 0; i--)
                                        {
                                            if (data[i] == '^' && data[i + 1] == 'F' && data[i + 2] == 'O')
                                            {
                                                break;  // Positive: back the starting ^FO command -> insert
                                            }
                                            else if (data[i] == '^' && data[i + 1] == 'B')
                                            {
                                                canInsertNewColorCommand = false;  // Negative: bar code command -> do not highlight
                                                break;
                                            }
                                        }

                                        if (canInsertNewColorCommand)
                                        {
                                            // Scan a little further for existing ^F( Color Commands
                                            // extract the foreground color and delete old command
                                            string[] foreGroundColor = new string[] { "0", "0", "0", "255" };
                                            for (int i = colorCommandIndex; i >= 0; i--)
                                            {
                                                if (data[i] == '^' && data[i + 1] == 'F' && data[i + 2] == 'O')
                                                {
                                                    break;  // No more ^FD or ^FV commands
                                                }
                                                // detect existing ^F( Color Commands
                                                if (data[i] == '^' && data[i + 1] == 'F' && data[i + 2] == '(' && data[i + 3] == 'C')
                                                {
                                                    int commandLength = colorCommandIndex - i;
                                                    byte[] oldColorCommand = new byte[commandLength];
                                                    Array.Copy(data, i, oldColorCommand, 0, commandLength);

                                                    // extract colors
                                                    string[] extractedForeColor = Tools.extractForegroundColor(oldColorCommand);
                                                    if (extractedForeColor.Length >= 4)
                                                    {
                                                        foreGroundColor[0] = extractedForeColor[0];
                                                        foreGroundColor[1] = extractedForeColor[1];
                                                        foreGroundColor[2] = extractedForeColor[2];
                                                        foreGroundColor[3] = extractedForeColor[3];
                                                    }

                                                    // remove command
                                                    newData = new byte[data.Length - commandLength];
                                                    Array.Copy(data, 0, newData, 0, i);
                                                    Array.Copy(data, i + commandLength, newData, i, data.Length - i - commandLength);
                                                    data = newData;

                                                    // adjust indexes bacause command has been removed
                                                    colorCommandIndex -= commandLength;
                                                    index -= commandLength;
                                                    indexShift -= commandLength;
                                                    break;
                                                }
                                            }

                                            // Insert the color command right before the "^FD" or "^FV" command
                                            string colorCommand = "^F(C" + foreGroundColor[0] + "," + foreGroundColor[1] + "," + foreGroundColor[2] + "," + foreGroundColor[3] + ",N," + rgb[0] + "," + rgb[1] + "," + rgb[2] + ",255,N";
                                            byte[] cmdBytes = Encoding.ASCII.GetBytes(colorCommand);

                                            // Insert command before
                                            indexShift += cmdBytes.Length;
                                            newData = new byte[data.Length + cmdBytes.Length];
                                            Array.Copy(data, newData, colorCommandIndex);
                                            Array.Copy(cmdBytes, 0, newData, colorCommandIndex, cmdBytes.Length);
                                            Array.Copy(data, colorCommandIndex, newData, colorCommandIndex + cmdBytes.Length, data.Length - colorCommandIndex);

                                            // adjust text index
                                            matchedCount += cmdBytes.Length;
                                        }
                                    }
                                }
                                // A partly built copy from a failed edit does not replace the label data.
                                catch (Exception) { newData = null; }
                            }
                            break;
                        //==================================
                        // Font name
                        case Actions.CHANGE_FONT:
                            if (index > -1)
                            {
                                // Font to change to
                                string changeFontTo = rule.ActionParameter2.Value;

                                // Scan backwards until you hit a "^A" font command, then swap character
                                int fontCommandIndex = -1;
                                // The font letter is the character right after "^A". Only the
                                // first character of the rule parameter is written there, and
                                // text with no "^A" before it is left unchanged.
                                for (int i = index; i >= 0; i--)
                                {
                                    if (data[i] == '^' && data[i + 1] == 'A')
                                    {
                                        fontCommandIndex = i;
                                        break;
                                    }
                                }

                                // Modify font character in the found ^A command
                                byte[] replaceChars = Encoding.ASCII.GetBytes(changeFontTo);
                                if (fontCommandIndex > -1)
                                {
                                    data[fontCommandIndex + 2] = replaceChars[0];
                                }

                                // The edit is made in place, so data and newData are the same
                                // array.
                                newData = data;
                            }
                            break;
                        //==================================
                        case Actions.NONE:
                            break;
                    }

                    // Apply any changes from the newData
                    if (newData != null) data = newData;
                }
            }


            //=================================
            // Check total length of loaded images in the TOP position
            int totalHeight = 0;
            // Top images are stacked, so their heights add up to the band that every field must be
            // pushed below.
            foreach (var image in m_ImageList)
            {
                if (image.Position == Positions.TOP)
                {
                    totalHeight += image.Height;
                }
            }

            string dataString = Encoding.ASCII.GetString(data);
            
            // Amend every FO and FT command in label, to offset the image region
            if (totalHeight > 0)
            {
                string[] cmdSeparator = { "^FS" };
                string[] splittedData = dataString.Split(cmdSeparator, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < splittedData.Length; i++)
                {
                    //"^FO(\\d+),(\\d+)\\^" replace $2
                    string fop = Tools.GetSubString3(splittedData[i], "^FO", ",", "^");
                    if (fop != "")
                    {
                        int fop_value = 0;
                        Int32.TryParse(fop, out fop_value);
                        fop_value += totalHeight;
                        string newfop = Tools.ReplaceSubString3(splittedData[i], "^FO", ",", "^", fop_value.ToString());
                        // Splitting removed the "^FS" separators, so each rewritten piece gets one
                        // back.
                        splittedData[i] = newfop + "^FS";
                    }
                    else
                    {
                        //"^FT(\\d+),(\\d+)\\^" replace $2
                        string fpt = Tools.GetSubString3(splittedData[i], "^FT", ",", "^");
                        if (fpt != "")
                        {
                            int fpt_value = 0;
                            Int32.TryParse(fpt, out fpt_value);
                            fpt_value += totalHeight;
                            string newfpt = Tools.ReplaceSubString3(splittedData[i], "^FT", ",", "^", fpt_value.ToString());
                            splittedData[i] = newfpt + "^FS";
                        }
                        else if (splittedData[i].Contains("^B") || splittedData[i].Contains("^G"))
                        {
                            // Background bar codes and lines
                            string fox = "^FO0," + totalHeight.ToString() + splittedData[i];
                            splittedData[i] = fox + "^FS";
                        }
                        else
                        {
                            splittedData[i] = splittedData[i] + "^FS";
                        }
                    }

                    // Remove ^FS from the end because that was the command
                    if (i == splittedData.Length - 1)
                    {
                        splittedData[i] = splittedData[i].Substring(0, splittedData[i].Length - "^FS".Length);
                    }
                }

                dataString = String.Join("", splittedData); // combine back to single string
            }

            //=================================
            // Create image insert commands
            string imageCmd = "";
            int offset = 0;
            // The number of dots in 0.07 inch at the configured resolution: 42 dots at 600 dpi.
            int backgroundImageOffset = (int)(0.07 * m_Config.PrinterResolution);
            // Label length in dots minus that margin. A 6-inch label at 600 dpi gives 3600 - 42 =
            // 3558.
            int bottomOffset = (int)(m_Config.LabelLength * m_Config.PrinterResolution) - backgroundImageOffset;

            // TOP and BACKGROUND
            foreach (var label in m_ImageList)
            {
                switch (label.Position)
                {
                    case Positions.TOP:
                        string topImageName = label.Name + ".PNG";
                        string fmt = "^FO" + "0," + offset.ToString() + "^IMR:" + topImageName + "^FS";
                        imageCmd += fmt;
                        // Each top image starts where the previous one ended, in list order.
                        offset += label.Height;
                        break;
                    case Positions.BACKGROUND:
                        string bckImageName = label.Name + ".PNG";
                        // Background images are always placed at the label origin and take no
                        // space in the top band.
                        string fmb = "^FO0,0" + "^IMR:" + bckImageName + "^FS";
                        imageCmd += fmb;
                        break;
                }
            }

            // Find total height of bottom images
            foreach (var label in m_ImageList)
            {
                if (label.Position == Positions.BOTTOM)
                {
                    // Bottom images are stacked upward from the margin. Heights 200 and 100 on the
                    // 3558 base start the first at 3258 and the second at 3458.
                    bottomOffset -= label.Height;
                }
            }
            // Then display them
            foreach (var label in m_ImageList)
            {
                if (label.Position == Positions.BOTTOM)
                {
                    string fmbImageName = label.Name + ".PNG";
                    string fmb = "^FO" + "0," + bottomOffset.ToString() + "^IMR:" + fmbImageName + "^FS";
                    imageCmd += fmb;
                    bottomOffset += label.Height;
                }
            }

            // Insert images before the first command
            if (imageCmd != "")
            {
                // Images are inserted before the first "^FO" so they are drawn before, and
                // therefore beneath, the label's own fields. If there is no "^FO", the image
                // commands are dropped.
                int ifo = dataString.IndexOf("^FO");
                if (ifo > -1)
                {
                    string left = dataString.Substring(0, ifo);
                    string right = dataString.Substring(ifo);
                    dataString = left + imageCmd + right;
                }
            }

            // Convert the string back to bytes
            newData = Encoding.ASCII.GetBytes(dataString);

            // Update the data being returned
            if (newData != null) data = newData;



            return data;
        }

        //=====================================================================

        private bool CheckAllConditions(ObservableCollection<EnhancementCondition> conditions, LogicalOperators conditionsOperator, byte[] data)
        {
            // Returns the last condition evaluated. OR stops at the first true one and AND at the
            // first false one. An empty list gives false, so a group without conditions never
            // applies. Any other operator lets the final condition decide alone.
            bool condition = false;
            foreach (var cond in conditions)
            {
                condition = CheckCondition(cond, data);

                if (conditionsOperator == LogicalOperators.OR)
                {
                    if (condition)
                    {
                        break;
                    }
                }
                else if (conditionsOperator == LogicalOperators.AND)
                {
                    if (!condition)
                    {
                        break;
                    }
                }
            }
            return condition;
        }
        private bool CheckCondition(EnhancementCondition condition, byte[] labelData)
        {
            bool result = false;
            switch (condition.Trigger)
            {
                case Triggers.ALWAYS:
                    result = true;
                    break;
                case Triggers.BETWEEN_DATES:
                    try
                    {
                        // Dates are parsed with the current culture. A value that cannot be parsed
                        // makes the condition false before Not is applied.
                        var startDate = DateTime.Parse(condition.TriggerParameter1.Value);
                        var endDate = DateTime.Parse(condition.TriggerParameter2.Value);
                        var nowDate = DateTime.Now;
                        if (DateTime.Compare(nowDate, startDate) >= 0 && DateTime.Compare(nowDate, endDate) <= 0)
                        {
                            result = true;
                        }
                    }
                    catch (Exception) { } // exception for wrong date format
                    break;
                case Triggers.WEEKDAY:
                    // The day name comes from the current culture. List entries are compared
                    // exactly apart from case, so in "Monday, Tuesday" the second entry, with its
                    // leading space, never matches.
                    var day = DateTime.Now.ToString("dddd").ToUpper();
                    var days = condition.TriggerParameter1.Value.Split(',');
                    foreach (var d in days)
                    {
                        if (day.ToUpper() == d.ToUpper())
                        {
                            result = true;
                        }
                    }
                    break;
                case Triggers.MONTH:
                    // Month names follow the same rules as weekdays: current culture, no trimming.
                    var month = DateTime.Now.ToString("MMMM").ToUpper();
                    var months = condition.TriggerParameter1.Value.Split(',');
                    foreach (var m in months)
                    {
                        if (month.ToUpper() == m.ToUpper())
                        {
                            result = true;
                        }
                    }
                    break;
                case Triggers.STATE:
                    // The state found on the label is compared case-insensitively with each listed
                    // state, with no trimming.
                    var state = Tools.FindShippingState(labelData).ToUpper();
                    var states = condition.TriggerParameter1.Value.Split(',');
                    foreach (var s in states)
                    {
                        if (s.ToUpper() == state.ToUpper())
                        {
                            result = true;
                        }
                    }
                    break;
                case Triggers.TEXT_EXISTS:
                    int i = Tools.FindText(labelData, condition.TriggerParameter1.Value, 0);
                    if (i > -1)
                    {
                        result = true;
                    }
                    break;
                case Triggers.COUNT_LIMIT:
                    // This call changes the counter, so it only counts when evaluated. Under OR it
                    // is skipped once an earlier condition is true, and under AND once an earlier
                    // one is false.
                    result = condition.CheckCountLimitAndDecrement();
                    break;
            }

            // Not applies to every trigger, so a failed date parse with Not set becomes true.
            if (condition.Not)
            {
                result = !result;
            }
            return result;
        }

        //=====================================================================

        private byte[] RemoveDeleteImagesCommand(byte[] data)
        {
            byte[] id = Encoding.ASCII.GetBytes("^ID");
            byte[] delim = Encoding.ASCII.GetBytes("^");
            int index = Tools.IndexOf(data, id, 0);
            // Every "^ID" command is removed up to the next "^", or to the end of the data when it
            // is the last command. The search restarts from the beginning because the array
            // shrinks after each removal.
            while (index > -1)
            {
                int nextIndex = Tools.IndexOf(data, delim, index + id.Length);
                data = Tools.RemoveRange(data, index, nextIndex > -1 ? nextIndex : data.Length);
                index = Tools.IndexOf(data, id, 0);
            }
            return data;
        }

        private byte[] RemoveResolutionAndSizeCommands(byte[] data)
        {
            // ^LL(1234)
            byte[] ll = Encoding.ASCII.GetBytes("^LL");
            byte[] delim = Encoding.ASCII.GetBytes("^");
            int index = Tools.IndexOf(data, ll, 0);
            // Only the first "^LL" and the first "^PW" are removed, but every "^S(CL" command is.
            if (index > -1)
            {
                int nextIndex = Tools.IndexOf(data, delim, index + ll.Length);
                if (nextIndex > -1)
                {
                    data = Tools.RemoveRange(data, index, nextIndex);
                }
            }

            // ^PW(830)
            byte[] pw = Encoding.ASCII.GetBytes("^PW");
            index = Tools.IndexOf(data, pw, 0);
            if (index > -1)
            {
                int nextIndex = Tools.IndexOf(data, delim, index + pw.Length);
                if (nextIndex > -1)
                {
                    data = Tools.RemoveRange(data, index, nextIndex);
                }
            }

            // ^S(CLR,Z,600^S(CLR,C,600^S(CLR,Y,600^S(CLR,M,D^S(CLS,L,1181
            byte[] clr = Encoding.ASCII.GetBytes("^S(CL");
            index = Tools.IndexOf(data, clr, 0);
            while (index > -1)
            {
                // The last command runs to the end of the data.
                int nextIndex = Tools.IndexOf(data, delim, index + clr.Length);
                data = Tools.RemoveRange(data, index, nextIndex > -1 ? nextIndex : data.Length);
                index = Tools.IndexOf(data, clr, 0);
            }

            return data;
        }

        //=====================================================================

        public static int GetDataDPI(byte[] data)
        {
            // -1 means no resolution could be found.
            int rulerResolution = -1;
            byte[] delim = Encoding.ASCII.GetBytes("^");
            byte[] clr = Encoding.ASCII.GetBytes("^S(CLR");
            byte[] pw = Encoding.ASCII.GetBytes("^PW");

            int clrIndex = Tools.IndexOf(data, clr, 0);
            if (clrIndex > -1)
            {
                int nextIndex = Tools.IndexOf(data, delim, clrIndex + clr.Length);
                if (nextIndex > -1)
                {
                    byte[] res = Tools.GetRange(data, clrIndex, nextIndex);
                    string clrStr = Encoding.UTF8.GetString(res);
                    int lastComma = clrStr.LastIndexOf(',');
                    // The resolution is the number after the last comma of the first "^S(CLR"
                    // command, for example 600 from "^S(CLR,Z,600".
                    string dpi = clrStr.Substring(lastComma + 1);
                    int dpiValue = 0;
                    if (Int32.TryParse(dpi, out dpiValue))
                    {
                        rulerResolution = dpiValue;
                    }
                }
            }
            else
            {
                // Mivolix ESC/Label
                clrIndex = Tools.IndexOf(data, pw, 0);
                int nextIndex = Tools.IndexOf(data, delim, clrIndex + clr.Length);
                if (nextIndex > -1)
                {
                    byte[] res = Tools.GetRange(data, clrIndex + pw.Length, nextIndex);
                    string pwStr = Encoding.UTF8.GetString(res);
                    int widthValue = 0;
                    if (Int32.TryParse(pwStr, out widthValue) &&
                        Configuration.Instance.LabelWidth > 0)
                    {
                        // Derives dots per inch from print width and label width. "^PW1200" on a
                        // 2-inch label gives 600. The result is truncated.
                        rulerResolution = (int)(widthValue / Configuration.Instance.LabelWidth);
                    }
                }
            }

            return rulerResolution;
        }

        public static byte[] ScaleCoordinates(byte[] data, int dataDPI, int targetDPI)
        {
            byte[] newData = data;

            // Ignore ^FT and ^LH commands because they have been difficult to match
            // in a global bi-dimensional space. They can be skipped since Mivolix is ok without them.
            int foIndex = -1;
            // Source-to-target ratio. 300 to 600 dpi gives 2, so "^FO100,50" becomes "^FO200,100".
            // Products are truncated toward zero.
            double scale = (double)targetDPI / dataDPI;
            byte[] foStr = Encoding.ASCII.GetBytes("^FO");
            byte[] delim1 = Encoding.ASCII.GetBytes("^");

            do
            {
                // The rewritten command starts at the same position, so searching from foIndex + 1
                // moves on to the next "^FO".
                foIndex = Tools.IndexOf(newData, foStr, foIndex + 1);
                if (foIndex > -1)
                {
                    int nextIndex = Tools.IndexOf(newData, delim1, foIndex + foStr.Length);
                    if (nextIndex > -1)
                    {
                        byte[] res = Tools.GetRange(newData, foIndex + foStr.Length, nextIndex);
                        string[] coords = Encoding.UTF8.GetString(res).Split(',');

                        int x = 0; int y = 0;
                        if (Int32.TryParse(coords[0], out x) && Int32.TryParse(coords[1], out y))
                        {
                            int newX = (int)(x * scale);
                            int newY = (int)(y * scale);
                            string newCommand = "^FO" + newX.ToString() + "," + newY.ToString();
                            byte[] cmdBytes = Encoding.ASCII.GetBytes(newCommand);

                            // The new size is the bytes before the command, plus the new command,
                            // plus everything from the next "^" onward. Any text after the second
                            // coordinate is not carried over.
                            byte[] newBytes = new byte[foIndex + newCommand.Length + (newData.Length - nextIndex)];
                            Array.Copy(newData, 0, newBytes, 0, foIndex);
                            Array.Copy(cmdBytes, 0, newBytes, foIndex, cmdBytes.Length);
                            Array.Copy(newData, nextIndex, newBytes, foIndex + cmdBytes.Length, newData.Length - nextIndex);

                            newData = newBytes;
                        }
                    }
                }
            } while (foIndex > -1);

            return newData;
        }

        private byte[] InsertLabelSize(byte[] data)
        {
            // Length and width are multiplied by the resolution, so a 4 x 6 label at 600 dpi gives
            // width 2400 and height 3600.
            int height = (int)((m_Config.LabelLength) * m_Config.PrinterResolution);
            int width = (int)((m_Config.LabelWidth) * m_Config.PrinterResolution);

            // Insert your own commands
            string labelSizeString = "^S(CLR,R," + m_Config.PrinterResolution.ToString() +
                                             "^S(CLR,P," + m_Config.PrinterResolution.ToString() +
                                             "^S(CLR,Z," + m_Config.PrinterResolution.ToString() +
                                             "^S(CLR,M,A" +
                                             "^S(CLS,L," + height.ToString() +
                                             "^S(CLS,P," + width.ToString();
            byte[] labelSizeBytes = Encoding.ASCII.GetBytes(labelSizeString);

            // Find a command that starts every label: "^XA"
            byte[] startCommand = Encoding.ASCII.GetBytes("^XA");
            int index = Tools.IndexOf(data, startCommand, 0);
            if (index >= 0)
            {
                // The size commands go only after the first "^XA", so later labels in the same job
                // keep their own.
                data = Tools.InsertByteArray(data, labelSizeBytes, index + startCommand.Length);
            }

            return data;
        }

        private byte[] InsertMissingFO(byte[] data)
        {
            byte[] newData = data;
            // The data is decoded as UTF-8 and written back as ASCII when changed, so non-ASCII
            // bytes come out as "?".
            string[] splitter = Tools.SplitWithDelimiter(Encoding.UTF8.GetString(data), "^FS");
            bool changed = false;
            for (int i = 0; i < splitter.Length; i++)
            {
                string command = splitter[i];
                int insertIndex = -1;

                // Replace ^IL (load & link to image) with ^IM (load & display image)
                if (command.IndexOf("^IL") >= 0)
                {
                    // "^IL" becomes "^IM" so the stored image is drawn as a positioned field.
                    command = command.Replace("^IL", "^IM");
                }

                // Detect orphaned ^IM command
                if (command.IndexOf("^IM") >= 0 && command.IndexOf("^FO") < 0)
                {
                    // An "^IM" without "^FO" in the same piece gets "^FO0,0" inserted just before
                    // it, placing the image at the origin.
                    insertIndex = command.IndexOf("^IM");
                }

                // If insert index has been found, then insert and indicate change
                if (insertIndex >= 0)
                {
                    splitter[i] = command.Insert(insertIndex, "^FO0,0");
                    changed = true;
                }
            }

            if (changed)
            {
                string newDataString = String.Join("", splitter);
                newData = Encoding.ASCII.GetBytes(newDataString);
            }

            return newData;
        }
        //============================================================

        public static byte[] FixGFAImageCommands(byte[] data)
        {
            // Pattern: "^GFA," | "^GFB," | "^GFC," follwed by wrongly encoded Base64 image
            // Replacement: store image to printer memory and replace with ^IM command to print it

            byte[] GF = Encoding.ASCII.GetBytes("^GF");
            byte[] delim = Encoding.ASCII.GetBytes("^");

            int gfIndex = 0;
            int imageCount = 0;
            string printerName = Configuration.Instance.SelectedPrinter;
            // gfIndex++ below makes the next search start after the current position. It also
            // moves past the "^IMR" inserted in place of a "^GF".
            while ((gfIndex = Tools.IndexOf(data, GF, gfIndex)) >= 0)
            {
                // Next command with offset
                int nextIndex = Tools.IndexOf(data, delim, gfIndex + 1);
                if (nextIndex > -1)
                {
                    byte[] res = Tools.GetRange(data, gfIndex, nextIndex);
                    string[] subfields = Encoding.UTF8.GetString(res).Substring(GF.Length).Split(',');

                    // Command format "Type,binary byte count,graphic data size,bytes per row,series of values forming image line by line"
                    int binaryByteCount = 0;
                    int graphicDataSize = 0;
                    int bytesPerRow = 0;
                    // Ensure that there are at least 5 subfields
                    if (subfields.Length >= 5)
                    {
                        string imageType = subfields[0]; // Can be "A" = ASCII Hex, "B" = Binary, "C" = compressed ASCII Hex
                        Int32.TryParse(subfields[1], out binaryByteCount);
                        Int32.TryParse(subfields[2], out graphicDataSize);
                        Int32.TryParse(subfields[3], out bytesPerRow);
                        string imageData64 = subfields[4];

                        switch (imageType)
                        {
                            // Fix only ASCII Hex format
                            case "A":
                                {
                                    // Only ASCII type "A" with ":Z64:" data is moved to printer
                                    // storage. All other "^GF" commands, and those whose upload
                                    // fails, are left unchanged.
                                    if (imageData64.StartsWith(":Z64:"))
                                    {
                                        // Store this graphic image to printer for future use
                                        string imageName = "GFAIMG" + imageCount.ToString();
                                        imageCount++;
                                        if (loadImageToPrinter(imageName, graphicDataSize, bytesPerRow, imageData64, printerName))
                                        {
                                            // Remove offender
                                            data = Tools.RemoveRange(data, gfIndex, nextIndex);

                                            // Insert repaired command at original location ^IMR:PNGIMGGR.GRF
                                            string repairedCommand = "^IMR:" + imageName + ".GRF^FS";
                                            byte[] repairedCommandBytes = Encoding.ASCII.GetBytes(repairedCommand);
                                            data = Tools.InsertByteArray(data, repairedCommandBytes, gfIndex);
                                        }
                                    }
                                    break;
                                }
                        }
                    }
                }
                gfIndex++; // find more
            }

            return data;
        }

        private static bool loadImageToPrinter(string imageName, int graphicDataSize, int bytesPerRow, string imageData64, string printerName)
        {
            bool result = true;
            try
            {
                // Compose zpl command for sending graphical file to printer
                // Manual at https://www.epoint.cz/information/zpl--dy--z--command/detail/306-transfers-stores-image-at-printer.html
                string command = "~DYR:" + imageName + ",A,G," + graphicDataSize.ToString() + "," + bytesPerRow.ToString() + "," + imageData64;
                byte[] zplCommand = Encoding.ASCII.GetBytes(command);

                if (!String.IsNullOrEmpty(printerName))
                {
                    Mivolix.Connection.AConnection connection = Mivolix.Connection.ConnectionAPD.Create(printerName);
                    if (connection.Connect())
                    {
                        result = connection.Send(zplCommand);
                        // Pauses 200 ms after sending so the printer can take in the data before
                        // the connection closes.
                        System.Threading.Thread.Sleep(200); // wait to avoid "Receiver overrun"
                    }
                    // Disconnect is called even when Connect failed.
                    connection.Disconnect();
                }
            }
            catch (Exception)
            {
                // Any failure while building or sending returns false instead of throwing. A send
                // that the printer refuses returns false too.
                result = false;
            }

            return result;
        }

    }

    /// <summary>
    /// Pairs a regex match found inside one field's text with the match's byte position in the
    /// whole label.
    /// </summary>
    public class CustomMatch
    {
        public Match OriginalMatch { get; private set; }
        public int AbsoluteIndex { get; set; }
        public CustomMatch(Match match, int absoluteIndex)
        {
            OriginalMatch = match;
            AbsoluteIndex = absoluteIndex;
        }
    }
}
