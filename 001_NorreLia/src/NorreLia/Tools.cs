/*
 * Gathers static helpers that the rest of the program calls directly. They cover string checks and
 * splitting, regex and wildcard search over label command text decoded from bytes, byte-array
 * slicing, raw deflate compression, framing agent commands, JSON persistence under a shared data
 * folder, installing or removing a local printer through cmd.exe, and image scaling.
 * FindShippingState depends on getZPLCoordinates, which in turn depends on GetSubString2. Load,
 * Save and FullFilename all go through SaveFolder, which caches its path and creates the folders
 * on first access. The printer helpers send their scripts through RunBatchCommands. Many helpers
 * catch exceptions and return an empty string, a zeroed value or false instead of throwing.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Management;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;
using System.Reflection;
using System.Text.RegularExpressions;

using Mivolix.Logging;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using System.Collections.Generic;

namespace NorreLia
{
    /// <summary>
    /// The naming-style rule is suppressed for the whole class, which covers members that start
    /// with a lowercase letter, such as extractForegroundColor and getZPLCoordinates.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "<Pending>")]
    internal static class Tools
    {
        #region String Extensions

        /// <summary>
        /// DateTime.TryParse uses the current culture, so the same text can pass on one machine and
        /// fail on another. Null input returns false rather than throwing.
        /// </summary>
        public static bool IsValidDate(this string input)
        {
            return DateTime.TryParse(input, out _);
        }

        public static bool IsValidInteger(this string input)
        {
            return int.TryParse(input, out _);
        }

        public static bool IsValidNumber(this string input)
        {
            return double.TryParse(input, out _);
        }

        /// <summary>
        /// Returns null for unparseable text, so callers can tell a failed parse from a real date.
        /// A valid date comes back in the culture-dependent form that DateTime.TryParse accepts.
        /// </summary>
        public static DateTime? ToDate(this string input)
        {
            if (DateTime.TryParse(input, out DateTime result))
            {
                return result;
            }
            return null;
        }

        /// <summary>
        /// Counts exact char matches by ordinal comparison, with no case folding. A null input
        /// throws when the foreach starts.
        /// </summary>
        public static int CountCharacters(this string input, char character)
        {
            int count = 0;

            foreach (char c in input)
            {
                if (c == character)
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Accepts only three comma-separated integers, each from 0 to 255. For example, "10,20,30"
        /// passes, while "10,20" (two parts), "256,0,0" (out of range) and "a,0,0" (not a number)
        /// fail. int.TryParse allows surrounding spaces, so "10, 20, 30" also passes. A null input
        /// throws on Split.
        /// </summary>
        public static bool IsValidRGB(this string input)
        {
            bool result = true;
            string[] strings = input.Split(',');
            if (strings.Length == 3)
            {
                int i = 0;
                foreach (string s in strings)
                {
                    if (int.TryParse(s, out i))
                    {
                        if ((i < 0) || (i > 255))
                        {
                            result = false;
                            break;
                        }
                    }
                    else
                    {
                        result = false;
                        break;
                    }
                }
            }
            else
            {
                result = false;
            }
            return result;
        }
        /// <summary>
        /// The lazy ".*?" ends each match at the nearest following delimiter, so every piece keeps
        /// its delimiter. For example, "a;b;c" with ";" gives "a;", "b;" and then the leftover "c"
        /// from the tail step. When the input ends with the delimiter, the last match already
        /// covers the end. When there is no delimiter at all, the whole input is returned as one
        /// element.
        /// </summary>
        public static string[] SplitWithDelimiter(this string input, string delimiter)
        {
            string pattern = @"(.*?" + Regex.Escape(delimiter) + ")";
            var matchList = new List<string>();

            // Split the string and keep the delimiter; a piece may span line breaks
            var matches = Regex.Matches(input, pattern, RegexOptions.Singleline);
            foreach (Match match in matches)
            {
                matchList.Add(match.Value);
            }

            if (matchList.Count > 0)
            {
                // Check if the input string ended with the delimiter
                if (!input.EndsWith(delimiter))
                {
                    // The tail starts just past the last delimiter. In "a;b;c", LastIndexOf gives
                    // 3 and adding the length 1 gives 4, so the tail is "c".
                    int lastDelimiterIndex = input.LastIndexOf(delimiter) + delimiter.Length;
                    if (lastDelimiterIndex < input.Length)
                    {
                        matchList.Add(input.Substring(lastDelimiterIndex));
                    }
                }
            }
            else
            {
                matchList.Add(input);
            }

            return matchList.ToArray();
        }

        /// <summary>
        /// The text comes from the resource file, so it follows the UI culture that the resources
        /// are resolved with.
        /// </summary>
        public static string ToLocalizedYesNoString(this bool input)
        {
            if (input)
            {
                return Properties.Resources.YES;
            }
            else
            {
                return Properties.Resources.NO;
            }
        }

        #endregion String Extensions

        #region ZPL Utility Functions
        /// <summary>
        /// ASCII decoding maps each byte to exactly one char, so the returned char index is also
        /// the byte offset in data. Bytes above 0x7F decode as "?" and can't be matched as
        /// themselves.
        /// </summary>
        public static int FindText(byte[] data, string text, int startIndex = 0)
        {
            string searchString = System.Text.Encoding.ASCII.GetString(data);
            return searchString.IndexOf(text, startIndex);
        }

        /// <summary>
        /// Unlike the string overload of the same name, the pattern here is a raw regular
        /// expression and is not converted from wildcards.
        /// </summary>
        public static Match FindMatch(byte[] data, string pattern)
        {
            string searchString = Encoding.ASCII.GetString(data);
            return Regex.Match(searchString, pattern);
        }

        /// <summary>
        /// After escaping, "?" matches any one character and "*" matches any run. There is no
        /// anchor, so the pattern may match anywhere in bigText. For example, "TO:*" matches any
        /// text containing "TO:". Without Singleline, the dot does not cross line breaks.
        /// </summary>
        public static bool IsInText(string bigText, string searchText)
        {
            // Escape special characters in searchText
            string escapedSearchText = Regex.Escape(searchText);

            // Replace wildcard characters with regex patterns
            string pattern = escapedSearchText.Replace("\\?", ".").Replace("\\*", ".*");
            return Regex.IsMatch(bigText, pattern);
        }

        /// <summary>
        /// Same wildcard conversion as IsInText. Because "*" becomes a greedy ".*", the single
        /// match returned stretches as far as the line allows.
        /// </summary>
        public static Match FindMatch(string bigText, string searchText)
        {
            // Escape special characters in searchText
            string escapedSearchText = Regex.Escape(searchText);

            // Replace wildcard characters with regex patterns
            string pattern = escapedSearchText.Replace("\\?", ".").Replace("\\*", ".*");

            return Regex.Match(bigText, pattern);
        }

        /// <summary>
        /// The pattern is raw regex applied to the ASCII-decoded bytes. Match indexes equal byte
        /// offsets because the encoding is one byte per char.
        /// </summary>
        public static MatchCollection FindAllMatches(byte[] data, string pattern)
        {
            string searchString = Encoding.ASCII.GetString(data);
            return Regex.Matches(searchString, pattern);
        }

        /// <summary>
        /// This overload turns "*" into the lazy ".*?", so repeated sections come back as separate
        /// matches. For example, "^FO*^FS" over "^FO1^FS^FO2^FS" yields two matches here, while the
        /// greedy form in FindMatch would yield one match spanning both.
        /// </summary>
        public static MatchCollection FindAllMatches(string bigText, string searchText)
        {
            // Escape special characters in searchText
            string escapedSearchText = Regex.Escape(searchText);

            // Replace wildcard characters with regex patterns
            string pattern = escapedSearchText.Replace("\\?", ".").Replace("\\*", ".*?");

            return Regex.Matches(bigText, pattern);
        }

        /// <summary>
        /// Returns four nulls unless the command starts with "^F(C" and has at least four
        /// comma-separated fields. Only commas split fields, so anything that follows the fourth
        /// value stays inside parameters[3] when no comma separates it.
        /// </summary>
        public static string[] extractForegroundColor(byte[] colorCommand)
        {
            string[] parameters = new string[4];

            if (colorCommand != null)
            {
                string command = Encoding.ASCII.GetString(colorCommand);
                if (command.StartsWith("^F(C"))
                {
                    // Removing the four prefix characters leaves the first value at the start of
                    // the field list. For example, "^F(C1,2,3,4,..." splits into "1", "2", "3",
                    // "4", and so on.
                    command = command.Substring(4);
                    string[] commandParameters = command.Split(',');

                    if (commandParameters.Length >= 4)
                    {
                        parameters[0] = commandParameters[0];
                        parameters[1] = commandParameters[1];
                        parameters[2] = commandParameters[2];
                        parameters[3] = commandParameters[3];
                    }
                }
            }

            return parameters;
        }

        /// <summary>
        /// Reads the same "^F(C" command as extractForegroundColor but takes fields 5 to 8,
        /// skipping field 4. It therefore needs at least nine fields. For example,
        /// "^F(C1,2,3,4,x,5,6,7,8" gives "5", "6", "7" and "8". In any other case it returns four
        /// nulls.
        /// </summary>
        public static string[] extractBackgroundColor(byte[] colorCommand)
        {
            string[] parameters = new string[4];

            if (colorCommand != null)
            {
                string command = Encoding.ASCII.GetString(colorCommand);
                if (command.StartsWith("^F(C"))
                {
                    command = command.Substring(4);
                    string[] commandParameters = command.Split(',');

                    if (commandParameters.Length >= 9)
                    {
                        parameters[0] = commandParameters[5];
                        parameters[1] = commandParameters[6];
                        parameters[2] = commandParameters[7];
                        parameters[3] = commandParameters[8];
                    }
                }
            }

            return parameters;
        }

        /// <summary>
        /// Produces the same unanchored, greedy pattern that IsInText and FindMatch build inline.
        /// Callers who need a whole-string match must add "^" and "$" themselves.
        /// </summary>
        public static string WildCardToRegular(string value)
        {
            // Escape special regex characters in the pattern, except the wildcard characters
            string escapedPattern = Regex.Escape(value);

            // Replace the escaped wildcard characters with regex equivalents
            return escapedPattern.Replace("\\?", ".").Replace("\\*", ".*");
        }

        /// <summary>
        /// Index 0 is Sunday, so an index taken from DayOfWeek (Sunday = 0) selects the matching
        /// pair. Item1 holds the full name and Item2 the three-letter form.
        /// </summary>
        public static Tuple<string, string>[] Weekdays = new Tuple<string, string>[]
            {
                Tuple.Create("Sunday","Sun"),
                Tuple.Create("Monday","Mon"),
                Tuple.Create("Tuesday","Tue"),
                Tuple.Create("Wednesday","Wed"),
                Tuple.Create("Thursday","Thu"),
                Tuple.Create("Friday","Fri"),
                Tuple.Create("Saturday","Sat")
            };

        /// <summary>
        /// Index 0 is January, so a month number minus one gives the matching pair.
        /// </summary>
        public static Tuple<string, string>[] Months = new Tuple<string, string>[]
            {
                Tuple.Create("January","Jan"),
                Tuple.Create("February","Feb"),
                Tuple.Create("March","Mar"),
                Tuple.Create("April","Apr"),
                Tuple.Create("May","May"),
                Tuple.Create("June","Jun"),
                Tuple.Create("July","Jul"),
                Tuple.Create("August","Aug"),
                Tuple.Create("September","Sep"),
                Tuple.Create("October","Oct"),
                Tuple.Create("November","Nov"),
                Tuple.Create("December","Dec")
            };

        /// <summary>
        /// Holds 50 pairs of full name and two-letter code in alphabetical order. FindShippingState
        /// walks them in this order and returns the first state it finds, so reordering entries
        /// changes which state wins when several names appear.
        /// </summary>
        public static Tuple<string, string>[] USStates = new Tuple<string, string>[]
            {
                new Tuple<string, string>("Alabama","AL"),
                new Tuple<string, string>("Alaska","AK"),
                new Tuple<string, string>("Arizona","AZ"),
                new Tuple<string, string>("Arkansas","AR"),
                new Tuple<string, string>("California","CA"),
                new Tuple<string, string>("Colorado","CO"),
                new Tuple<string, string>("Connecticut","CT"),
                new Tuple<string, string>("Delaware","DE"),
                new Tuple<string, string>("Florida","FL"),
                new Tuple<string, string>("Georgia","GA"),
                new Tuple<string, string>("Hawaii","HI"),
                new Tuple<string, string>("Idaho","ID"),
                new Tuple<string, string>("Illinois","IL"),
                new Tuple<string, string>("Indiana","IN"),
                new Tuple<string, string>("Iowa","IA"),
                new Tuple<string, string>("Kansas","KS"),
                new Tuple<string, string>("Kentucky","KY"),
                new Tuple<string, string>("Louisiana","LA"),
                new Tuple<string, string>("Maine","ME"),
                new Tuple<string, string>("Maryland","MD"),
                new Tuple<string, string>("Massachusetts","MA"),
                new Tuple<string, string>("Michigan","MI"),
                new Tuple<string, string>("Minnesota","MN"),
                new Tuple<string, string>("Mississippi","MS"),
                new Tuple<string, string>("Missouri","MO"),
                new Tuple<string, string>("Montana","MT"),
                new Tuple<string, string>("Nebraska","NE"),
                new Tuple<string, string>("Nevada","NV"),
                new Tuple<string, string>("New Hampshire","NH"),
                new Tuple<string, string>("New Jersey","NJ"),
                new Tuple<string, string>("New Mexico","NM"),
                new Tuple<string, string>("New York","NY"),
                new Tuple<string, string>("North Carolina","NC"),
                new Tuple<string, string>("North Dakota","ND"),
                new Tuple<string, string>("Ohio","OH"),
                new Tuple<string, string>("Oklahoma","OK"),
                new Tuple<string, string>("Oregon","OR"),
                new Tuple<string, string>("Pennsylvania","PA"),
                new Tuple<string, string>("Rhode Island","RI"),
                new Tuple<string, string>("South Carolina","SC"),
                new Tuple<string, string>("South Dakota","SD"),
                new Tuple<string, string>("Tennessee","TN"),
                new Tuple<string, string>("Texas","TX"),
                new Tuple<string, string>("Utah","UT"),
                new Tuple<string, string>("Vermont","VT"),
                new Tuple<string, string>("Virginia","VA"),
                new Tuple<string, string>("Washington","WA"),
                new Tuple<string, string>("West Virginia","WV"),
                new Tuple<string, string>("Wisconsin","WI"),
                new Tuple<string, string>("Wyoming","WY")
            };

        /// <summary>
        /// Holds 13 pairs of full name and two-letter code. FindShippingState does not consult this
        /// list.
        /// </summary>
        public static Tuple<string, string>[] CanadianProvinces = new Tuple<string, string>[]
            {
                new Tuple<string, string>("Alberta","AB"),
                new Tuple<string, string>("British Columbia","BC"),
                new Tuple<string, string>("Manitoba","MB"),
                new Tuple<string, string>("New Brunswick","NB"),
                new Tuple<string, string>("Newfoundland and Labrador","NL"),
                new Tuple<string, string>("Northwest Territories","NT"),
                new Tuple<string, string>("Nova Scotia","NS"),
                new Tuple<string, string>("Nunavut","NU"),
                new Tuple<string, string>("Ontario","ON"),
                new Tuple<string, string>("Prince Edward Island","PE"),
                new Tuple<string, string>("Quebec","QC"),
                new Tuple<string, string>("Saskatchewan","SK"),
                new Tuple<string, string>("Yukon","YT")
            };

        /// <summary>
        /// Holds a single entry.
        /// </summary>
        public static string [] CountriesOfTheWorld = new string[]
            {
                "United States"
            };

        /// <summary>
        /// Decodes the label as ASCII and splits it into lines. It then takes the ^FO position of
        /// the first line containing "TO:" as the start of the address block. Next it scans for a
        /// state name on a line placed at or right of, and at or below, that position, first by
        /// full name and then by abbreviation. It returns the full state name, or "" when nothing
        /// matches or any exception occurs.
        /// </summary>
        public static string FindShippingState(byte[] zplData)
        {
            string shippingState = "";
            Point toLocation = new Point();

            try
            {
                string zpl = Encoding.ASCII.GetString(zplData);

                // Split input string into lines, removing empty entries
                string[] lines = zpl.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                // A label written on a single line has no line breaks, so fields are split at each
                // "^FS" field terminator instead. Each piece then holds one field's ^FO and data.
                if (lines.Length == 1)
                {
                    lines = zpl.Split(new[] { "^FS" }, StringSplitOptions.RemoveEmptyEntries);
                }

                // Find and set coordinates of first "TO" line
                foreach (string line in lines)
                {
                    // ToUpper on both sides makes the search case-insensitive. If no line contains
                    // "TO:", toLocation stays at (0,0) and every coordinate passes the position
                    // test below.
                    if (line.ToUpper().Contains("TO:"))
                    {
                        toLocation = getZPLCoordinates(line);
                        break;
                    }
                }

                // Look for full states name
                bool stateFound = false;
                foreach (Tuple<string,string> abbrState in USStates)
                {
                    // Actual full name
                    string state = abbrState.Item1;

                    foreach (string line in lines)
                    {
                        if (line.ToUpper().Contains(state.ToUpper()))
                        {
                            Point coords = getZPLCoordinates(line);
                            // Both axes must be at or past the "TO:" field. For example, with
                            // "TO:" at (50,400), a state field at (60,450) qualifies, while one at
                            // (40,450) does not because its X is smaller.
                            if ((coords.X >= toLocation.X) && (coords.Y >= toLocation.Y))
                            {
                                shippingState = state;
                                stateFound = true;
                                break;
                            }
                        }
                    }
                    // Stop Foreach USState if
                    if (stateFound)
                    {
                        break;
                    }
                }

                // If full state name not found, look for abbreviated state name
                if (!stateFound)
                {
                    foreach (Tuple<string, string> abbrState in USStates)
                    {
                        // Actual abbreviation
                        string abbr = abbrState.Item2;
                        foreach (string line in lines)
                        {
                            // Abbreviations will have a space before the "abbreviation" and a comma OR space after
                            if (line.ToUpper().Contains(" " + abbr.ToUpper() + ",") ||
                                line.ToUpper().Contains(" " + abbr.ToUpper() + " "))
                            {
                                Point coords = getZPLCoordinates(line);
                                if ((coords.X >= toLocation.X) && (coords.Y >= toLocation.Y))
                                {
                                    // The full name, not the code, is returned, so both search
                                    // passes produce the same kind of value.
                                    shippingState = abbrState.Item1;
                                    stateFound = true;
                                    break;
                                }
                            }
                        }
                        // Stop Foreach USState if
                        if (stateFound)
                        {
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                shippingState = "";
            }
            return (shippingState);
        }

        /// <summary>
        /// Reads X and Y from the text between the first "^FO" and the next "^". For example,
        /// "^FO120,340^FDTO:^FS" yields (120,340), and a third field such as ",0" is ignored. A
        /// line with no such section returns (0,0). If Y fails to parse after X succeeded, the X
        /// value is kept and Y stays 0.
        /// </summary>
        public static Point getZPLCoordinates(string zplLine)
        {
            Point coordinate = new Point();
            try
            {
                string[] elements = GetSubString2(zplLine, "^FO", "^").Split(',');
                if (elements.Length > 1)
                {
                    coordinate.X = int.Parse(elements[0]);
                    coordinate.Y = int.Parse(elements[1]);
                }
            }
            catch (Exception ex)
            { 
            }
                return coordinate;
        }

        /// <summary>
        /// Returns the text between the first SearchString1 and the next SearchString2 after it.
        /// For example, ("^FO10,20^FD", "^FO", "^") gives "10,20". Null or empty data, a missing
        /// marker or any exception all return "".
        /// </summary>
        public static string GetSubString2(string data, string SearchString1, string SearchString2)
        {
            string strReturn = "";

            try
            {
                if (!string.IsNullOrEmpty(data))
                {
                    // Find the Index of the first Sting
                    int iFirst = data.IndexOf(SearchString1);
                    if (iFirst > -1)
                    {
                        // The second search starts after the whole first marker, so both markers
                        // can share characters, as "^FO" and "^" do, without the second search
                        // finding the first marker again.
                        int iSecond = data.IndexOf(SearchString2, iFirst + SearchString1.Length);
                        if (iSecond > -1)
                        {
                            strReturn = data.Substring(iFirst + SearchString1.Length, iSecond - (iFirst + SearchString1.Length));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }

            return strReturn;

        }

        /// <summary>
        /// SearchString1 only fixes where the search begins. The result is the text between the
        /// next SearchString2 and the SearchString3 after it. For example, data "A[x]B[y]" with
        /// "B", "[", "]" gives "y". Any missing marker returns "".
        /// </summary>
        public static string GetSubString3(string data, string SearchString1, string SearchString2, string SearchString3)
        {
            string strReturn = "";

            try
            {
                if (!string.IsNullOrEmpty(data))
                {
                    // Find the Index of the first Sting
                    int iFirst1 = data.IndexOf(SearchString1);
                    if (iFirst1 > -1)
                    {
                        int iFirst2 = data.IndexOf(SearchString2, iFirst1 + SearchString1.Length);
                        if (iFirst2 > -1)
                        {
                            int iFirst3 = data.IndexOf(SearchString3, iFirst2 + SearchString2.Length);
                            if (iFirst3 > -1)
                            {
                                strReturn = data.Substring(iFirst2 + SearchString2.Length, iFirst3 - (iFirst2 + SearchString2.Length));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }

            return strReturn;
        }

        /// <summary>
        /// Locates the same span as GetSubString3 and returns data with only that span replaced,
        /// keeping all markers. For example, "B[y]" with "B", "[", "]" and "z" gives "B[z]". When
        /// any marker is missing, the result is "" rather than the unchanged data, so callers must
        /// check for an empty result.
        /// </summary>
        public static string ReplaceSubString3(string data, string SearchString1, string SearchString2, string SearchString3, string ReplaceString)
        {
            string strReturn = "";

            try
            {
                if (!string.IsNullOrEmpty(data))
                {
                    // Find the Index of the first Sting
                    int iFirst1 = data.IndexOf(SearchString1);
                    if (iFirst1 > -1)
                    {
                        int iFirst2 = data.IndexOf(SearchString2, iFirst1 + SearchString1.Length);
                        if (iFirst2 > -1)
                        {
                            int iFirst3 = data.IndexOf(SearchString3, iFirst2 + SearchString2.Length);
                            if (iFirst3 > -1)
                            {
                                string part1 = data.Substring(0, iFirst2 + SearchString2.Length);
                                string part3 = data.Substring(iFirst3);

                                strReturn = part1 + ReplaceString + part3;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }

            return strReturn;
        }

        /// <summary>
        /// Chains four markers. Each one is searched after the end of the previous one, and the
        /// text between the third and the fourth is returned, or "" if any of them is missing.
        /// </summary>
        public static string GetSubString4(string data, string SearchString1, string SearchString2, string SearchString3, string SearchString4)
        {
            string strReturn = "";

            try
            {
                if (!string.IsNullOrEmpty(data))
                {
                    // Find the Index of the first Sting
                    int iFirst1 = data.IndexOf(SearchString1);
                    if (iFirst1 > -1)
                    {
                        int iFirst2 = data.IndexOf(SearchString2, iFirst1 + SearchString1.Length);
                        if (iFirst2 > -1)
                        {
                            int iFirst3 = data.IndexOf(SearchString3, iFirst2 + SearchString2.Length);
                            if (iFirst3 > -1)
                            {
                                int iFirst4 = data.IndexOf(SearchString4, iFirst3 + SearchString3.Length);
                                if (iFirst4 > -1)
                                {
                                    strReturn = data.Substring(iFirst3 + SearchString3.Length, iFirst4 - (iFirst3 + SearchString3.Length));

                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }

            return strReturn;
        }
        #endregion ZPL Utility Functions

        #region String and Byte Array Functions
        /// <summary>
        /// A plain byte-by-byte search that returns the first offset at or after startPos where
        /// needle appears, or -1. An empty needle matches at once and returns startPos. A needle
        /// longer than the rest of haystack never enters the loop and yields -1.
        /// </summary>
        static public int IndexOf(byte[] haystack, byte[] needle, int startPos = 0)
        {
            // The upper bound stops the last candidate so that the needle still fits. For example,
            // with a 10-byte haystack and a 3-byte needle, i runs from startPos to 7.
            for (int i = startPos; i < (haystack.Length - needle.Length + 1); ++i)
            {
                bool found = true;
                for (int j = 0; j < needle.Length; ++j)
                {
                    if (haystack[i + j] != needle[j])
                    {
                        found = false;
                        break;
                    }
                }
                if (found)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// The range is half-open: start is included and end is excluded. For example,
        /// GetRange(data, 2, 5) copies the bytes at indexes 2, 3 and 4. An empty range (end ==
        /// start) is rejected along with out-of-bounds indices.
        /// </summary>
        public static byte[] GetRange(byte[] data, int start, int end)
        {
            if (start < 0 || end <= start || end > data.Length)
            {
                throw new ArgumentException("Invalid indices.");
            }

            byte[] range = new byte[end - start];
            Array.Copy(data, start, range, 0, end - start);

            return range;
        }

        /// <summary>
        /// Removes the half-open range from i to j and returns a new, shorter array, leaving data
        /// unchanged. For example, on 10 bytes, RemoveRange(data, 2, 5) gives 7 bytes: indexes 0 to
        /// 1 followed by 5 to 9.
        /// </summary>
        public static byte[] RemoveRange(byte[] data, int i, int j)
        {
            if (i < 0 || j <= i || j > data.Length)
            {
                throw new ArgumentException("Invalid indices.");
            }

            byte[] result = new byte[data.Length - (j - i)];
            Array.Copy(data, 0, result, 0, i);
            Array.Copy(data, j, result, i, data.Length - j);

            return result;
        }

        /// <summary>
        /// Position may equal target.Length, which appends toInsert at the end. The result is a new
        /// array of both lengths combined, and neither input is modified.
        /// </summary>
        public static byte[] InsertByteArray(byte[] target, byte[] toInsert, int position)
        {
            if (position < 0 || position > target.Length)
            {
                throw new ArgumentException("Invalid position.");
            }

            byte[] result = new byte[target.Length + toInsert.Length];
            Array.Copy(target, 0, result, 0, position);
            Array.Copy(toInsert, 0, result, position, toInsert.Length);
            Array.Copy(target, position, result, position + toInsert.Length, target.Length - position);

            return result;
        }
        #endregion String and Byte Array Functions

        #region Data Compression Functions
        /// <summary>
        /// Produces raw deflate data with no zlib or gzip header, so only a raw-deflate reader such
        /// as DecompressData can read it.
        /// </summary>
        public static byte[] CompressData(byte[] data)
        {
            using (var msCompressed = new MemoryStream())
            {
                using (var ds = new DeflateStream(msCompressed, CompressionMode.Compress))
                {
                    ds.Write(data, 0, data.Length);
                }
                // ToArray runs after the DeflateStream is disposed, because disposing it flushes
                // the final compressed block. MemoryStream.ToArray still works on the stream even
                // though disposal also closed it.
                return msCompressed.ToArray();
            }
        }

        /// <summary>
        /// Expects raw deflate input such as the output of CompressData and reads all of it into
        /// memory. Data that is not valid deflate makes the DeflateStream throw.
        /// </summary>
        public static byte[] DecompressData(byte[] compressedData)
        {
            using (var msCompressed = new MemoryStream(compressedData))
            {
                using (var msDecompressed = new MemoryStream())
                {
                    using (var ds = new DeflateStream(msCompressed, CompressionMode.Decompress))
                    {
                        ds.CopyTo(msDecompressed);
                    }
                    return msDecompressed.ToArray();
                }
            }
        }
        #endregion Data Compression Functions

        #region Agent Command Helper Functions

        /// <summary>
        /// These markers bracket every packed command. Both fields are public and mutable, so any
        /// change affects every command packed from then on.
        /// </summary>
        public static string CommandHeader = ";!@NorreLia;!@";
        public static string CommandFooter = ";!@NorreLiaEnd;!@";
        /// <summary>
        /// Serializes data to compact JSON and frames it through the string overload. A string
        /// argument binds to the non-generic string overload instead, so plain text is sent
        /// unquoted rather than as a JSON string.
        /// </summary>
        public static byte[] PackCommand<T>(string command, T data)
        {
            return PackCommand(command, JsonConvert.SerializeObject(data, Newtonsoft.Json.Formatting.None));
        }

        public static byte[] PackCommand(string command, string data)
        {
            // The frame is header, command name, ":", payload and footer, all encoded as UTF-8.
            // For example, ("Ping", "x") packs "Ping:x" between CommandHeader and CommandFooter.
            return Encoding.UTF8.GetBytes(CommandHeader + command + ":" + data + CommandFooter);
        }

        /// <summary>
        /// Builds the same frame as the string overload, but the payload bytes are copied in as
        /// they are, without any encoding, so binary data passes unchanged between the UTF-8 header
        /// and footer.
        /// </summary>
        public static byte[] PackCommand(string command, byte[] data)
        {
            byte[] headerBytes = Encoding.UTF8.GetBytes(CommandHeader + command + ":");
            byte[] footerBytes = Encoding.UTF8.GetBytes(CommandFooter);
            byte[] result = new byte[headerBytes.Length + data.Length + footerBytes.Length];
            Array.Copy(headerBytes, 0, result, 0, headerBytes.Length);
            Array.Copy(data, 0, result, headerBytes.Length, data.Length);
            Array.Copy(footerBytes, 0, result, headerBytes.Length + data.Length, footerBytes.Length);
            return result;
        }
        #endregion Agent Command Helper Functions

        #region Save Data To File
        /// <summary>
        /// On first access, this builds the path as a company folder under CommonApplicationData
        /// plus the executing assembly's product name, and creates any missing folders with Modify
        /// rights for the built-in Users group. The path is cached before creation is attempted, so
        /// after a failure later calls return the same path without trying again. The product
        /// attribute must exist, because its lookup is outside the try.
        /// </summary>
        public static string SaveFolder
        {
            get
            {
                if (s_strSaveFolder == null)
                {
                    string strCompanyFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "MIVOLIX");
                    s_strSaveFolder = Path.Combine(strCompanyFolder, Assembly.GetExecutingAssembly().GetCustomAttribute<AssemblyProductAttribute>().Product);

                    try
                    {
                        SecurityIdentifier SID = new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null);

                        if (!Directory.Exists(strCompanyFolder))
                        {
                            // Create Company base folder
                            DirectoryInfo di = Directory.CreateDirectory(strCompanyFolder);
                            DirectorySecurity ds = di.GetAccessControl();
                            // With no inheritance flags, this rule covers only the company folder
                            // itself and not the items created inside it.
                            FileSystemAccessRule fsa = new FileSystemAccessRule(SID,
                                                                                FileSystemRights.Modify,
                                                                                AccessControlType.Allow);
                            ds.ModifyAccessRule(AccessControlModification.Add, fsa, out bool modified);
                            di.SetAccessControl(ds);
                        }

                        if (!Directory.Exists(s_strSaveFolder))
                        {
                            // Create Application folder
                            DirectoryInfo di = Directory.CreateDirectory(s_strSaveFolder);
                            DirectorySecurity ds = di.GetAccessControl();
                            // ContainerInherit and ObjectInherit together with InheritOnly make
                            // the rule apply to the subfolders and files created inside the
                            // application folder, but not to that folder itself.
                            FileSystemAccessRule fsa = new FileSystemAccessRule(SID,
                                                                                FileSystemRights.Modify,
                                                                                InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, 
                                                                                PropagationFlags.InheritOnly,
                                                                                AccessControlType.Allow);
                            ds.ModifyAccessRule(AccessControlModification.Add, fsa, out bool modified);
                            di.SetAccessControl(ds);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Where access rules are not supported (Mono), the folders are made without them.
                        if (ex is PlatformNotSupportedException)
                        {
                            // CreateDirectory also creates the missing company folder, so both
                            // levels exist afterwards, though without the added rule.
                            Directory.CreateDirectory(s_strSaveFolder);
                        }
                        LogFile.WriteToLogFile($"Unable to create directory {s_strSaveFolder}", "Info");
                    }
                }
                return s_strSaveFolder;
            }
        }
        private static string s_strSaveFolder = null;

        /// <summary>
        /// Starts from a default-constructed T and fills it from the file. If loading fails, the
        /// caller still gets those defaults, and the other overload writes them to disk.
        /// </summary>
        public static T Load<T>(string filename) where T : new()
        {
            T value = new T();
            Load<T>(filename, ref value);
            return value;
        }

        /// <summary>
        /// PopulateObject fills the existing object, so settings missing from the file keep the
        /// values already in value. On any failure, such as a missing file or bad JSON, the current
        /// value is saved. A missing settings file is therefore created with defaults, and the
        /// method returns false.
        /// </summary>
        public static bool Load<T>(string filename, ref T value)
        {
            bool successfulLoaded = false;

            try
            {
                JsonConvert.PopulateObject(File.ReadAllText(FullFilename(filename), Encoding.UTF8), value);
                successfulLoaded = true;
            }
            catch (Exception ex)
            {
                LogFile.WriteToLogFile($"Unable to load from file {filename}", "Info");
                Save(value, filename);
            }

            return successfulLoaded;
        }

        /// <summary>
        /// Writes indented JSON in UTF-8 and replaces any existing file. Failures are logged and
        /// reported as false, never thrown.
        /// </summary>
        public static bool Save<T>(T data, string filename)
        {
            bool successfulSaved = false;

            try
            {
                string json = JsonConvert.SerializeObject(data, Newtonsoft.Json.Formatting.Indented);
                File.WriteAllText(FullFilename(filename), json, Encoding.UTF8);
                successfulSaved = true;
            }
            catch (Exception ex)
            {
                LogFile.WriteToLogFile($"Unable to save to file {filename}", "Info");
            }
            return successfulSaved;
        }

        /// <summary>
        /// Reading SaveFolder here means the first load or save also creates the data folders.
        /// </summary>
        public static string FullFilename(string filename)
        {
            return Path.Combine(Tools.SaveFolder, filename);
        }
        #endregion Save Data To File

        #region Printer Driver Helper Functions
        /// <summary>
        /// Installs the emulation printer when it is missing and a printer using a supported vendor
        /// driver exists. It returns "" when the printer is already installed, an "ERROR: ..."
        /// message when no supported driver is found, or the console output of the install script.
        /// Callers can detect failure by the "ERROR" prefix.
        /// </summary>
        public static string CreatePrinterDriver()
        {
            string returnMessage = "";
            string driverName = "NorreLia Printer (with Zebra Emulation)";
            string supportedDriver1 = "MIVOLIX CW-C4";
            string supportedDriver2 = "MIVOLIX CW-C6";
            string colorWorksDriver = "";
            string errorText = "ERROR";
            string installErrorMessage = "An MIVOLIX ColorWorks Windows driver is required for installation.  Please install the appropriate driver for your ColorWorks printer and re-run the Label Boost installer.";
            bool foundDriver = false;
            bool foundPrinter = false;

            // See if the Label Boost driver is already installed
            foreach (string installedPrinter in PrinterSettings.InstalledPrinters)
            {
                // The loop ends at the first printer that either already has the target name or
                // uses a supported driver, so which case applies depends on the order of the
                // installed printers.
                if (installedPrinter == driverName)
                {
                    foundDriver = true;
                    foundPrinter = true;
                    LogFile.WriteToLogFile($"Install printer driver: Found existing Label Boost driver: {driverName}", "Info");
                    break;
                }

                // See if this this is a printer that has a supported driver installed
                string driver = "";
                // Doubling backslashes and escaping quotes keeps the name inside the quoted query
                // string. Bracketing "[", "%" and "_" makes LIKE treat them as literal characters.
                // The leading "%" in the pattern matches any name that ends with this printer's
                // name.
                string escapedPrinter = installedPrinter.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("[", "[[]").Replace("%", "[%]").Replace("_", "[_]");
                string query = string.Format("SELECT * from Win32_Printer WHERE Name LIKE \"%{0}\"", escapedPrinter);
                bool driverFound = false;
                using (var searcher = new ManagementObjectSearcher(query))
                using (var coll = searcher.Get())
                {
                    try
                    {
                        foreach (ManagementObject printer in coll.Cast<ManagementObject>())
                        {
                            foreach (PropertyData property in printer.Properties)
                            {
                                // Contains is used, so the first property whose name includes
                                // "DriverName" supplies the driver.
                                if (property.Name.Contains("DriverName"))
                                {
                                    driver = property.Value.ToString();
                                    driverFound = true;
                                    break;
                                }
                            }
                            if (driverFound) break;
                        }
                    }
                    catch (ManagementException ex)
                    {
                        LogFile.WriteToLogFile($"Install printer driver: Exception looking for Driver Name: {ex.Message}", "Info");
                    }
                }

                // A substring test, so driver names that extend either supported name also
                // qualify.
                if (driver.Contains(supportedDriver1) || driver.Contains(supportedDriver2))
                {
                    colorWorksDriver = driver;
                    foundPrinter = true;
                    LogFile.WriteToLogFile($"Install printer driver: Found ColorWorks printer: {installedPrinter}, with driver: {driver}", "Info");
                    break;
                }
            }

            if (!foundPrinter)
            { 
                returnMessage = $"{errorText}: {installErrorMessage}";
                return returnMessage;
            }
            
            if (!foundDriver)
            {
                returnMessage = RunBatchCommands($"SET Name=\"{driverName}\"\r\n" +
                                                    $"SET INF=\"%systemroot%\\inf\\ntprint.inf\"\r\n" +
                                                    $"SET IP=127.0.0.1\r\n" +
                                                    $"SET PORT=9100\r\n" +
                                                    $"SET Model=\"{colorWorksDriver.Replace("\"", "")}\"\r\n" +
                                                    $"REM Define the local port\r\n" +
                                                    $"CSCRIPT /nologo %windir%\\System32\\Printing_Admin_Scripts\\en-US\\prnport.vbs -a -r %IP% -o raw -n %PORT% -h %IP%\r\n" +
                                                    $"REM Define the printer\r\n" +
                                                    $"rundll32 printui.dll,PrintUIEntry /if /b %Name% /f %INF% /r %IP% /m %Model% /z");

                LogFile.WriteToLogFile($"Install printer driver: {returnMessage}", "Info");
            }
            return returnMessage;
        }

        /// <summary>
        /// Deletes the printer with the target name through printui when it exists and returns the
        /// command output. When no such printer is installed, it returns "" and runs nothing.
        /// </summary>
        public static string RemovePrinterDriver()
        {
            string returnMessage = "";
            string driverName = "NorreLia Printer (with Zebra Emulation)";
            bool foundDriver = false;

            // See if the Label Boost driver is already installed
            foreach (string installedPrinter in PrinterSettings.InstalledPrinters)
            {
                if (installedPrinter == driverName)
                {
                    foundDriver = true;
                    LogFile.WriteToLogFile($"CreatePrinterDriver(): Found existing Label Boost driver: {driverName}", "Info");
                    break;
                }
            }

            if (foundDriver)
            {
                returnMessage = RunBatchCommands($"SET Name=\"{driverName}\"\r\n" +
                                                    $"rundll32 printui.dll,PrintUIEntry /dl /n %Name%");

                LogFile.WriteToLogFile($"Remove printer driver: {returnMessage}", "Info");
            }
            else
            {
                returnMessage = "";
                LogFile.WriteToLogFile($"Remove printer driver: Label Boost driver not found, nothing to remove", "Info");
            }
            return returnMessage;
        }

        /// <summary>
        /// Starts cmd.exe with redirected input and output, writes the whole script to its standard
        /// input, and returns what it printed. Standard error is not redirected, so error text from
        /// the commands does not appear in the returned string.
        /// </summary>
        public static string RunBatchCommands(string commands)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo
            {
                FileName = "cmd.exe",
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                CreateNoWindow = true,
                UseShellExecute = false
            };
            string output = string.Empty;

            using (var process = new Process { StartInfo = startInfo })
            {
                process.Start();
                // Disposing the writer closes cmd's standard input, which ends the session after
                // the last command. Without that, ReadToEnd would wait forever.
                using (StreamWriter writer = process.StandardInput)
                {
                    if (writer.BaseStream.CanWrite)
                    {
                        writer.WriteLine(commands);
                    }
                }
                // The output is read before WaitForExit so that a full output pipe cannot block
                // cmd while this thread waits for it to exit.
                output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
            }
            return output;
        }
        #endregion Printer Driver Helper Functions

        #region Image Processing Functions

        /// <summary>
        /// Fits the image inside maxWidth by maxHeight with its aspect ratio kept, by using the
        /// smaller of the two ratios. For example, 400x200 into 100x100 gives ratios 0.25 and 0.5,
        /// so the result is 100x50. Smaller images are enlarged. Sizes are truncated, and a side
        /// that truncates to 0 makes the Bitmap constructor throw. The caller owns the new bitmap,
        /// and the source image is left undisposed.
        /// </summary>
        public static Image ScaleImage(Image image, int maxWidth, int maxHeight)
        {
            double ratioX = (double)maxWidth / image.Width;
            double ratioY = (double)maxHeight / image.Height;
            double ratio = Math.Min(ratioX, ratioY);

            int newWidth = (int)(image.Width * ratio);
            int newHeight = (int)(image.Height * ratio);

            var newImage = new Bitmap(newWidth, newHeight);

            using (var graphics = Graphics.FromImage(newImage))
            {
                graphics.CompositingQuality = CompositingQuality.HighQuality;
                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                graphics.SmoothingMode = SmoothingMode.HighQuality;
                graphics.DrawImage(image, 0, 0, newWidth, newHeight);
            }

            return newImage;
        }

        /// <summary>
        /// Multiplies both sides by scaleFactor and truncates. For example, 301x200 at 0.5 gives
        /// 150x100. A factor that brings either side below 1 pixel produces a zero size, which the
        /// Bitmap constructor rejects.
        /// </summary>
        public static Image ScaleImage(Image image, double scaleFactor)
        {
            int newWidth = (int)(image.Width * scaleFactor);
            int newHeight = (int)(image.Height * scaleFactor);

            var newImage = new Bitmap(newWidth, newHeight);

            using (var graphics = Graphics.FromImage(newImage))
            {
                graphics.CompositingQuality = CompositingQuality.HighQuality;
                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                graphics.SmoothingMode = SmoothingMode.HighQuality;
                graphics.DrawImage(image, 0, 0, newWidth, newHeight);
            }

            return newImage;
        }

        public static Image LoadImageFromBytes(byte[] imageData)
        {
            // The image reads its stream for as long as it lives, so the stream stays open.
            var ms = new MemoryStream(imageData);
            // Image.FromStream throws ArgumentException when the bytes are not a recognized image
            // format.
            return Image.FromStream(ms);
        }

        /// <summary>
        /// Encodes the image in the requested format and returns the bytes. The image itself is
        /// neither changed nor disposed.
        /// </summary>
        public static byte[] GetImageData(Image image, ImageFormat format)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                image.Save(ms, format);
                return ms.ToArray();
            }
        }
        #endregion Image Processing Functions
    }
}
