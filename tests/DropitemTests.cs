/*
 * Runs the example host as its own dotnet process for each test, feeds it console lines on
 * standard input and asserts on everything it prints. Every Play call starts a fresh game, so each
 * test begins with the same inventories. Most assertions look for substrings of the chat, droplet
 * and log lines. Count tallies how often a literal text appears.
 */
using System.Diagnostics;
using System.Text.RegularExpressions;
using Xunit;

public class DropitemTests
{
    // What the example, the plugin's host, prints for these lines.
    private static string Play(params string[] lines)
    {
        // The relative path means example.dll must sit in the test's working directory.
        ProcessStartInfo start = new ProcessStartInfo("dotnet", "example.dll") { RedirectStandardInput = true, RedirectStandardOutput = true };
        using (Process example = Process.Start(start))
        {
            example.StandardInput.Write(string.Join("\n", lines) + "\n");
            // Closing input makes the host's ReadLine return null, which ends its loop, so
            // ReadToEnd returns once the host exits.
            example.StandardInput.Close();
            return example.StandardOutput.ReadToEnd();
        }
    }
    private static int Count(string pattern, string printed)
    {
        return Regex.Matches(printed, Regex.Escape(pattern)).Count;
    }
    [Fact]
    public void LoadingLogsThroughTheLogger()
    {
        Assert.Equal("[Info   :Dropitem] dropitem loaded\n", Play());
    }
    [Fact]
    public void ChatThatIsNoCommandReachesSayUnchanged()
    {
        // Quotes keep "hello world" as one argument to say, and a slash line that is no Dropitem
        // command is echoed unchanged.
        Assert.EndsWith("loaded\nchat: Bob: hello world\nchat: Bob: /dance now\n", Play("Bob say \"hello world\"", "Bob say \"/dance now\""));
    }
    [Fact]
    public void DropDropsTheItemFromTheSender()
    {
        string printed = Play("Bob say \"/d scrapg\"", "Bob say \"/d scrapg\"");
        // Bob holds one green scrap, dropped at his body, (2, 0, 0). His second request finds none
        // left.
        Assert.Contains("droplet: Item Scrap, Green from (2, 0, 0)", printed);
        Assert.Contains("Dropped 1 <color=#7FE54C>Item Scrap, Green</color> from </color><color=#AAE6F0>Bob", printed);
        Assert.Contains("Could not find item '<color=#ff4646>scrapg", printed);
    }
    [Fact]
    public void DropFromAnotherPlayerDropsAtMostThirty()
    {
        string printed = Play("Host say \"/dropitem syringe Bob\"", "Host say \"/d syringe 1\"");
        Assert.Contains("Host</color> is dropping 30 ", printed);
        Assert.Contains("Host</color> is dropping 2 ", printed);
        // The total is 30 + 2 = 32, Bob's whole stack. The second line picks Bob by the index "1".
        Assert.Equal(32, Count("droplet: Soldier's Syringe", printed));
    }
    [Fact]
    public void DropHelpsAndRefuses()
    {
        string printed = Play("Bob say /d", "Bob say \"/d help\"", "Bob say \"/d scrapg Zed\"", "Bob say \"/d hoof\"", "Bob say \"/d microbots\"", "Bob say \"/d dio\"", "Carl say \"/d syringe Bob\"");
        // The bare /d and /d help both print the usage line, hence 2.
        Assert.Equal(2, Count("/d itemname playername", printed));
        Assert.Contains("player<color=#FF8282> '<color=#ff4646>Zed", printed);
        Assert.Contains("Could not find item '<color=#ff4646>hoof", printed);
        Assert.Contains("Defensive Microbots</color><color=#FF8282> is not dropable", printed);
        Assert.Contains("droplet: Dio's Best Friend (Consumed)", printed);
        Assert.Contains("Can not drop items while dead", printed);
    }
    [Fact]
    public void DropEquipmentThenRefusesWhenNoneIsLeft()
    {
        string printed = Play("Bob say \"/d equip\"", "Bob say \"/d e\"", "Host say \"/d radar\"");
        // Bob's Radar Scanner drops and then the Host's. Bob's second request, between them, finds
        // his slot empty.
        Assert.Equal(2, Count("droplet: Radar Scanner", printed));
        Assert.Contains("Target does not have an", printed);
    }
    [Fact]
    public void DropAllDropsEveryDropableItemThenTheEquipment()
    {
        string printed = Play("Host say \"/d all Bob\"", "Bob say \"/d e\"");
        Assert.Contains("Host</color> is dropping all items from </color><color=#AAE6F0>Bob", printed);
        // 35 = Bob's 32 Syringes + 1 green scrap + 1 consumed Dio's Best Friend + the Radar
        // Scanner; the Defensive Microbots stay.
        Assert.Equal(35, Count("droplet: ", printed));
        Assert.DoesNotContain("droplet: Defensive Microbots", printed);
        // The Scanner drops last, from (1, 0, 0), which is the Host's body. It prints before Bob's
        // next line is echoed, because the host steps frames until DropAll is gone.
        Assert.Contains("droplet: Radar Scanner from (1, 0, 0)\nchat: Bob: /d e\nchat: <color=#FF8282>Target does not have an", printed);
    }
    [Fact]
    public void BlockTogglesAndBlockedPlayersCannotDrop()
    {
        string printed = Play("Host say \"/block Bob\"", "Bob say \"/d scrapg\"", "Host say \"/unblock Bob\"", "Bob say \"/d scrapg\"");
        Assert.Contains("Blocked <color=#AAE6F0>Bob", printed);
        Assert.Contains("You are blocked", printed);
        Assert.Contains("Unblocked <color=#AAE6F0>Bob", printed);
        // Only the attempt made after unblocking produces a droplet.
        Assert.Equal(1, Count("droplet: Item Scrap, Green", printed));
    }
    [Fact]
    public void BlockHelpsAndRefusesNonHostSelfAndUnknownPlayers()
    {
        string printed = Play("Host say /block", "Bob say \"/b Host\"", "Host say \"/blockuser Host\"", "Host say \"/block Zed\"");
        Assert.Contains("/block playername", printed);
        Assert.Contains("Sender is not host", printed);
        Assert.Contains("Can not block self", printed);
        Assert.Contains("player<color=#FF8282> '<color=#ff4646>Zed", printed);
    }
    [Fact]
    public void ConsoleCommandsDropAndBlockThroughTheLog()
    {
        string printed = Play("Host dropitem scrapg 1", "Host dropitem", "Host blockuser Bob");
        Assert.Contains("Host</color> is dropping 1 <color=#7FE54C>Item Scrap, Green", printed);
        // "Error: " is the prefix Debug.LogError prints in this host.
        Assert.Contains("Error: Requires at least 1 argument", printed);
        Assert.Contains("Blocked <color=#AAE6F0>Bob", printed);
    }
    [Fact]
    public void ServerConsoleDropsFromTheNamedPlayersBody()
    {
        // No player name leads the line, so the sender is Server, and the drop comes from Bob's
        // body at (2, 0, 0).
        string printed = Play("dropitem scrapg Bob");
        Assert.Contains("droplet: Item Scrap, Green from (2, 0, 0)", printed);
        Assert.Contains("Server</color> is dropping 1 ", printed);
    }
}
