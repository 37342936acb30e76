/*
 * Drives EnhancementProcessor end to end: each test builds an EnhancementGroup from the condition
 * and rule helpers, runs an ASCII label through ProcessData and checks the label text that comes
 * back. The constructor resets the shared Configuration singleton before every test, because some
 * tests change it and the expected size header is worked out from it. The static helpers
 * GetDataDPI, ScaleCoordinates and FixGFAImageCommands are checked directly on byte arrays.
 */
using NorreLia;
using System;
using System.Drawing;
using System.Globalization;
using System.Text;
using System.Threading.Tasks;
using Xunit;

/// <summary>
/// The rules that enhancing a print job rests on, called from behind the licence check.
/// </summary>
public class EnhancementProcessorTests
{
    /// <summary>
    /// One text field at origin 50,100 after font command ^A0N,30,30; most tests rewrite it and
    /// look for the changed field.
    /// </summary>
    private const string Label = "^XA^FO50,100^A0N,30,30^FDHello World^FS^XZ";
    /// <summary>
    /// The header that processing gives a label with fields, starting at its ^XA: resolution 200
    /// and, from the constructor's settings, length 10 × 200 = 2000 and width 4 × 200 = 800 dots.
    /// </summary>
    private const string LabelSize = "^XA^S(CLR,R,200^S(CLR,P,200^S(CLR,Z,200^S(CLR,M,A^S(CLS,L,2000^S(CLS,P,800";

    public EnhancementProcessorTests()
    {
        // xUnit builds a new instance for every test, so these lines restore what the GetDataDPI
        // and FixGFA tests change (LabelWidth, SelectedPrinter).
        Configuration configuration = Configuration.Instance;
        configuration.PrinterResolution = 200;
        configuration.LabelWidth = 4;
        configuration.LabelLength = 10;
        configuration.SelectedPrinter = "";
    }

    private static EnhancementCondition Condition(Triggers trigger, string parameter1 = "", string parameter2 = "", bool not = false)
    {
        // Built with a null parent; ResetCountLimit runs only after the parameters are set.
        EnhancementCondition condition = new EnhancementCondition(null);
        condition.Trigger = trigger;
        condition.TriggerParameter1.Value = parameter1;
        condition.TriggerParameter2.Value = parameter2;
        condition.Not = not;
        condition.ResetCountLimit();
        return condition;
    }

    private static EnhancementRule Rule(Actions action, string parameter1, string parameter2, bool wildcards = false)
    {
        EnhancementRule rule = new EnhancementRule("rule", null);
        rule.Action = action;
        rule.ActionParameter1.Value = parameter1;
        rule.ActionParameter2.Value = parameter2;
        rule.UseWildcardSearch = wildcards;
        return rule;
    }

    private static string Process(string label, EnhancementRule rule, LogicalOperators conditionsOperator = LogicalOperators.AND, params EnhancementCondition[] conditions)
    {
        EnhancementGroup group = new EnhancementGroup("group", null);
        // A new group's default conditions are cleared only when conditions are passed; with none
        // they stay, and tests that pass none, such as ReplaceTextLiteralAndWildcard, still see
        // their rule applied.
        if (conditions.Length > 0)
        {
            group.GroupConditions.Clear();
            foreach (EnhancementCondition condition in conditions)
            {
                group.AddCondition(condition);
            }
        }
        group.GroupConditionsOperator = conditionsOperator;
        group.AddRule(rule);
        // Bytes go in and out as ASCII, so label text must stay 7-bit for the round trip to
        // compare equal.
        return Encoding.ASCII.GetString(new EnhancementProcessor(group).ProcessData(Encoding.ASCII.GetBytes(label)));
    }

    private static bool Applies(LogicalOperators conditionsOperator, params EnhancementCondition[] conditions)
    {
        // True when the group's rule ran, that is when the one field reads Howdy World instead of
        // Hello World.
        return Process(Label, Rule(Actions.REPLACE_TEXT, "Hello", "Howdy"), conditionsOperator, conditions).Contains("^FDHowdy World^FS");
    }

    [Fact]
    public void ConditionsDecideWhetherTheGroupApplies()
    {
        // Dates are written in the current culture's short format, which BETWEEN_DATES must parse;
        // today lies between yesterday and tomorrow, Not inverts that, and a range ending
        // yesterday leaves today out.
        string yesterday = DateTime.Now.AddDays(-1).ToShortDateString();
        string tomorrow = DateTime.Now.AddDays(1).ToShortDateString();
        Assert.True(Applies(LogicalOperators.AND, Condition(Triggers.ALWAYS)));
        Assert.True(Applies(LogicalOperators.AND, Condition(Triggers.BETWEEN_DATES, yesterday, tomorrow)));
        Assert.False(Applies(LogicalOperators.AND, Condition(Triggers.BETWEEN_DATES, yesterday, tomorrow, not: true)));
        Assert.False(Applies(LogicalOperators.AND, Condition(Triggers.BETWEEN_DATES, DateTime.Now.AddDays(-9).ToShortDateString(), yesterday)));
        // WEEKDAY takes a comma list, and an unknown entry does not stop today's name from
        // matching.
        Assert.True(Applies(LogicalOperators.AND, Condition(Triggers.WEEKDAY, "Noday," + DateTime.Now.ToString("dddd"))));
        Assert.False(Applies(LogicalOperators.AND, Condition(Triggers.WEEKDAY, DateTime.Now.AddDays(1).ToString("dddd"))));
        // A lowercase month name still matches, so MONTH ignores case.
        Assert.True(Applies(LogicalOperators.AND, Condition(Triggers.MONTH, DateTime.Now.ToString("MMMM").ToLower())));
        Assert.False(Applies(LogicalOperators.AND, Condition(Triggers.MONTH, DateTime.Now.AddMonths(1).ToString("MMMM"))));
        // TEXT_EXISTS searches the label's own data.
        Assert.True(Applies(LogicalOperators.AND, Condition(Triggers.TEXT_EXISTS, "World")));
        Assert.False(Applies(LogicalOperators.AND, Condition(Triggers.TEXT_EXISTS, "Goodbye")));
    }

    [Fact]
    public void StateConditionReadsTheShippingAddress()
    {
        // The state appears only as the abbreviation IL beside a ZIP code, so STATE must connect
        // Illinois to it while Texas does not match.
        const string label = "^XA^FO10,10^FDSHIP TO:^FS^FO10,60^FDSpringfield, IL 62701^FS^XZ";
        EnhancementRule rule = Rule(Actions.REPLACE_TEXT, "SHIP", "SEND");
        Assert.Contains("^FDSEND TO:", Process(label, rule, LogicalOperators.AND, Condition(Triggers.STATE, "Illinois")));
        Assert.DoesNotContain("^FDSEND TO:", Process(label, Rule(Actions.REPLACE_TEXT, "SHIP", "SEND"), LogicalOperators.AND, Condition(Triggers.STATE, "Texas")));
    }

    [Fact]
    public void CountLimitAppliesToTheFirstJobsOnly()
    {
        EnhancementGroup group = new EnhancementGroup("group", null);
        group.GroupConditions.Clear();
        group.AddCondition(Condition(Triggers.COUNT_LIMIT, "2"));
        group.AddRule(Rule(Actions.REPLACE_TEXT, "Hello", "Howdy"));
        // One processor serves all three jobs, so the count kept between ProcessData calls lets
        // jobs 1 and 2 change and job 3 pass unchanged.
        EnhancementProcessor processor = new EnhancementProcessor(group);
        for (int job = 1; job <= 3; job++)
        {
            string result = Encoding.ASCII.GetString(processor.ProcessData(Encoding.ASCII.GetBytes(Label)));
            Assert.Equal(job <= 2, result.Contains("Howdy"));
        }
    }

    [Fact]
    public void AndNeedsEveryConditionOrNeedsOne()
    {
        // AND fails on one false condition, OR passes on one true one, and Not turns missing text
        // into a true condition.
        Assert.False(Applies(LogicalOperators.AND, Condition(Triggers.ALWAYS), Condition(Triggers.TEXT_EXISTS, "Goodbye")));
        Assert.True(Applies(LogicalOperators.OR, Condition(Triggers.TEXT_EXISTS, "Goodbye"), Condition(Triggers.ALWAYS)));
        Assert.True(Applies(LogicalOperators.AND, Condition(Triggers.ALWAYS), Condition(Triggers.TEXT_EXISTS, "Goodbye", not: true)));
    }

    [Fact]
    public void LabelWithoutFieldsOnlyLosesItsSizeCommands()
    {
        // The ^ID, ^LL, ^PW and ^S( commands are removed, and no size header is added because the
        // label has no field.
        Assert.Equal("^XA^XZ", Process("^XA^IDR:DWA.GRF^LL1181^PW830^S(CLR,Z,600^XZ", Rule(Actions.REPLACE_TEXT, "A", "B")));
        // Commands that end the data are removed too.
        Task<string> last = Task.Run(() => Process("^XA^S(CLR,Z,600^IDR:DWA.GRF", Rule(Actions.REPLACE_TEXT, "A", "B")));
        // Run on a task with a five-second wait, so a loop that never ends fails the test instead
        // of hanging the run; the trailing ^IDR command with no ^XZ after it is dropped, leaving
        // ^XA.
        Assert.True(last.Wait(5000), "Removing the last command did not end");
        Assert.Equal("^XA", last.Result);
    }

    [Fact]
    public void ReplaceTextLiteralAndWildcard()
    {
        string result = Process(Label, Rule(Actions.REPLACE_TEXT, "l", "ll"));
        // Each of the three l's becomes ll and inserted text is not searched again: Hello gives
        // Hellllo and World gives Worlld, with LabelSize in front.
        Assert.Equal(LabelSize + "^FO50,100^A0N,30,30^FDHellllo Worlld^FS^XZ", result);

        // ? stands for one character: World matches W?rld, while Whirled and Ward stay.
        result = Process("^XA^FO1,1^FDWorld one^FS^FO1,50^FDWhirled and Ward two^FS^XZ", Rule(Actions.REPLACE_TEXT, "W?rld", "Earth", wildcards: true));
        Assert.Contains("^FDEarth one^FS^FO1,50^FDWhirled and Ward two^FS", result);
        result = Process("^XA^FO1,1^FDWorld one^FS^FO1,50^FDWorld two^FS^XZ", Rule(Actions.REPLACE_TEXT, "W*d", "Planet", wildcards: true));
        // * matches inside each field, so both Worlds change and the stretch between them across
        // ^FS is not taken as one match.
        Assert.Contains("^FDPlanet one^FS^FO1,50^FDPlanet two^FS", result);
        // Fields on lines of their own.
        result = Process("^XA\r\n^FO1,1^FDWorld one^FS\r\n^FO1,50^FDWorld two^FS\r\n^XZ", Rule(Actions.REPLACE_TEXT, "W*d", "Planet", wildcards: true));
        // CRLF line breaks between fields pass through unchanged.
        Assert.Contains("^FDPlanet one^FS\r\n^FO1,50^FDPlanet two^FS", result);
    }

    [Fact]
    public void ColorAndHighlightTextInsertAColorCommand()
    {
        // A ^F( colour command goes just before ^FD: text colour 255,0,0 with alpha 255, then N,
        // then a white 255,255,255,255 background and " N".
        Assert.Contains("^A0N,30,30^F(C255,0,0,255,N,255,255,255,255, N^FDHello World", Process(Label, Rule(Actions.COLOR_TEXT, "World", "255,0,0")));
        // The name blue gives 0,0,255.
        Assert.Contains("^F(C0,0,255,255,N,255,255,255,255, N^FDHello", Process(Label, Rule(Actions.COLOR_TEXT, "Hello", "blue")));
        // Highlight fills the background slot instead (255,255,0) and leaves the text black,
        // 0,0,0,255.
        Assert.Contains("^F(C0,0,0,255,N,255,255,0,255,N^FDHello", Process(Label, Rule(Actions.HIGHLIGHT_TEXT, "Hello", "255,255,0")));
        // An existing colour command keeps its other colour.
        Assert.Equal(LabelSize + "^FO1,1^F(C9,9,9,255,N,255,255,0,255,N^FDHello^FS^XZ", Process("^XA^FO1,1^F(C9,9,9,255,N,1,2,3,255,N^FDHello^FS^XZ", Rule(Actions.HIGHLIGHT_TEXT, "Hello", "255,255,0")));
        // Existing colour commands of several fields are replaced, each in its own field.
        Assert.Equal(LabelSize + "^FO1,1^F(C255,0,0,255,N,1,2,3,255, N^FDWorld^FS^FO1,50^F(C255,0,0,255,N,4,5,6,255, N^FDWord^FS^XZ",
            Process("^XA^FO1,1^F(C9,9,9,255,N,1,2,3,255,N^FDWorld^FS^FO1,50^F(C9,9,9,255,N,4,5,6,255,N^FDWord^FS^XZ", Rule(Actions.COLOR_TEXT, "W*d", "255,0,0", wildcards: true)));
        // Bar code data is not coloured.
        Assert.DoesNotContain("^F(C", Process("^XA^FO1,1^BCN,100^FD12345^FS^XZ", Rule(Actions.COLOR_TEXT, "123", "255,0,0")));
    }

    [Fact]
    public void ChangeFontSwapsTheFontLetter()
    {
        // CHANGE_FONT replaces the font letter after ^A, 0 becoming B, and keeps the orientation
        // and the 30,30 size.
        Assert.Contains("^ABN,30,30^FDHello World", Process(Label, Rule(Actions.CHANGE_FONT, "Hello", "B")));
        // Text with no font command before it keeps the printer's font.
        Assert.Equal(LabelSize + "^FO1,1^FDHello^FS^XZ", Process("^XA^FO1,1^FDHello^FS^XZ", Rule(Actions.CHANGE_FONT, "Hello", "B")));
    }

    [Fact]
    public void InsertImageAtTopBottomAndBackground()
    {
        // Image IMAGE0 of 780 × 50 dots; the same rule is reused with a new position for each
        // check.
        EnhancementRule rule = Rule(Actions.INSERT_IMAGE, "TOP", "logo.png");
        rule.PrinterImageName = "IMAGE0";
        rule.ImageSize = new Size(780, 50);
        // TOP puts the image at 0,0 right after the size header and moves the field down by the
        // image height: 100 + 50 = 150.
        Assert.EndsWith("^S(CLS,P,800^FO0,0^IMR:IMAGE0.PNG^FS^FO50,150^A0N,30,30^FDHello World^FS^XZ", Process(Label, rule));

        rule.ActionParameter1.Value = "BOTTOM";
        // BOTTOM places the image low on the 2000-dot label, at y 1936, and leaves the field at
        // 100.
        Assert.EndsWith("^FO0,1936^IMR:IMAGE0.PNG^FS^FO50,100^A0N,30,30^FDHello World^FS^XZ", Process(Label, rule));

        rule.ActionParameter1.Value = "BACKGROUND";
        // BACKGROUND puts the image at 0,0 without moving any field.
        Assert.EndsWith("^FO0,0^IMR:IMAGE0.PNG^FS^FO50,100^A0N,30,30^FDHello World^FS^XZ", Process(Label, rule));
    }

    [Fact]
    public void GetDataDPIReadsResolutionOrPrintWidth()
    {
        // A ^S(CLR,Z resolution command gives the DPI directly.
        Assert.Equal(600, EnhancementProcessor.GetDataDPI(Encoding.ASCII.GetBytes("^XA^S(CLR,Z,600^FO1,1^XZ")));
        Configuration.Instance.LabelWidth = 2;
        // Without one, the ^PW width is divided by the configured label width: 1200 / 2 = 600;
        // with neither, the result is -1.
        Assert.Equal(600, EnhancementProcessor.GetDataDPI(Encoding.ASCII.GetBytes("^XA^PW1200^FO1,1^XZ")));
        Assert.Equal(-1, EnhancementProcessor.GetDataDPI(Encoding.ASCII.GetBytes("^XA^FO1,1^FDx^FS^XZ")));
    }

    [Fact]
    public void ScaleCoordinatesScalesEveryFieldOrigin()
    {
        // Going from 300 to 600 dpi doubles each ^FO: 100,50 becomes 200,100 and 1,0 becomes 2,0.
        Assert.Equal("^XA^FO200,100^FDa^FS^FO2,0^FDb^FS^XZ", Encoding.ASCII.GetString(EnhancementProcessor.ScaleCoordinates(Encoding.ASCII.GetBytes("^XA^FO100,50^FDa^FS^FO1,0^FDb^FS^XZ"), 300, 600)));
    }

    [Fact]
    public void FixGFAImageCommandsMovesZ64GraphicsToPrinterStorage()
    {
        // A Z64-compressed ^GFA graphic is replaced by a recall of GFAIMG0.GRF from storage R:,
        // which ends with its own ^FS before the label's old one; plain hex data is left alone.
        Assert.Equal("^XA^FO0,0^IMR:GFAIMG0.GRF^FS^FS^XZ", Encoding.ASCII.GetString(EnhancementProcessor.FixGFAImageCommands(Encoding.ASCII.GetBytes("^XA^FO0,0^GFA,100,100,10,:Z64:eJz7:1A2B^FS^XZ"))));
        const string plain = "^XA^FO0,0^GFA,4,4,2,FFFF^FS^XZ";
        Assert.Equal(plain, Encoding.ASCII.GetString(EnhancementProcessor.FixGFAImageCommands(Encoding.ASCII.GetBytes(plain))));
        // A graphic that the printer does not take stays in the label.
        Configuration.Instance.SelectedPrinter = "NoSuchPrinter";
        const string z64 = "^XA^FO0,0^GFA,100,100,10,:Z64:eJz7:1A2B^FS^XZ";
        // With a printer that cannot be found, the Z64 graphic stays in the label.
        Assert.Equal(z64, Encoding.ASCII.GetString(EnhancementProcessor.FixGFAImageCommands(Encoding.ASCII.GetBytes(z64))));
    }
}
