/*
 * Exercises the client's EnhancementGroupList against the shared service: sending and retrieving
 * groups, the NeedsSendingToService flag, moving groups by index, and validation with its error
 * key. AddGroup gives each group a REPLACE_TEXT rule so it passes the rule check, while groups
 * made with AddNewGroup alone have no rule. The send-failure case stops the service and starts it
 * again in finally.
 */
using NorreLia;
using Xunit;

/// <summary>
/// The rules the main window's groups rest on: the client's EnhancementGroupList.
/// </summary>
[Collection("Client")]
public class EnhancementGroupListTests
{
    private readonly ServiceHost m_service;

    public EnhancementGroupListTests(ServiceHost service)
    {
        m_service = service;
    }

    private static EnhancementGroup AddGroup(EnhancementGroupList groups, string name)
    {
        EnhancementGroup group = groups.AddNewGroup(name);
        EnhancementRule rule = new EnhancementRule("Replace", null);
        rule.Action = Actions.REPLACE_TEXT;
        group.AddRule(rule);
        return group;
    }

    [Fact]
    public void ApplyThenRetrieveGivesTheSameGroupsAndTracksSending()
    {
        EnhancementGroupList groups = new EnhancementGroupList();
        AddGroup(groups, "First");
        AddGroup(groups, "Second");
        // Groups not yet sent need sending; a successful Apply clears the flag, and any reorder
        // sets it again.
        Assert.True(groups.NeedsSendingToService);
        Assert.True(groups.Apply());
        Assert.False(groups.NeedsSendingToService);
        groups.MoveItem(1, 0);
        Assert.True(groups.NeedsSendingToService);
        // Moved back so the retrieved order is First, Second.
        groups.MoveItem(1, 0);

        EnhancementGroupList retrieved = new EnhancementGroupList();
        // A freshly retrieved list counts as already sent, and renaming one of its groups marks it
        // as needing sending again.
        Assert.True(retrieved.Retrieve());
        Assert.False(retrieved.NeedsSendingToService);
        Assert.Equal(new[] { "First", "Second" }, new[] { retrieved[0].GroupName, retrieved[1].GroupName });
        retrieved[1].GroupName = "Renamed";
        Assert.True(retrieved.NeedsSendingToService);

        // A send that fails leaves the list to be sent.
        m_service.Stop();
        try
        {
            Assert.False(groups.Apply());
            Assert.True(groups.NeedsSendingToService);
        }
        finally
        {
            m_service.Start();
        }
    }

    [Fact]
    public void MoveItemMovesWithinRangeOnly()
    {
        EnhancementGroupList groups = new EnhancementGroupList();
        foreach (string name in new[] { "A", "B", "C" })
        {
            groups.AddNewGroup(name);
        }
        // Moving index 0 to 2 in A,B,C gives B,C,A and returns 0; a target of 3 or a source of -1
        // returns -1.
        Assert.Equal(0, groups.MoveItem(0, 2));
        Assert.Equal(new[] { "B", "C", "A" }, new[] { groups[0].GroupName, groups[1].GroupName, groups[2].GroupName });
        Assert.Equal(-1, groups.MoveItem(0, 3));
        Assert.Equal(-1, groups.MoveItem(-1, 0));
    }

    [Fact]
    public void ValidateStopsAtTheFirstInvalidGroup()
    {
        EnhancementGroupList groups = new EnhancementGroupList();
        AddGroup(groups, "Good");
        Assert.True(groups.Validate());

        groups.AddNewGroup("No rules");
        Assert.False(groups.Validate());
        Assert.Equal("NO_ACTIONS", groups.LastErrorMessage);

        // Adds a nameless group with a rule but no conditions, and removes the rule-less group at
        // index 1, so the empty name becomes the first failure.
        AddGroup(groups, "").GroupConditions.Clear();
        groups.DeleteItem(1);
        Assert.False(groups.Validate());
        Assert.Equal("GROUPNAME_CANNOT_BE_EMPTY", groups.LastErrorMessage);
    }
}
