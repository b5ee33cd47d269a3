using RoR2;
using System;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

public class DropitemTests
{
    private static readonly string loaded;
    private readonly NetworkUser host = Join("Host");
    private readonly NetworkUser bob = Join("Bob");
    static DropitemTests()
    {
        NetworkServer.active = true;
        Run.instance = new Run();
        RoR2.Console.instance = new RoR2.Console();
        loaded = Printed(() => new GameObject().AddComponent<Dropitem.Dropitem>());
    }
    public DropitemTests()
    {
        NetworkUser.readOnlyInstancesList.RemoveRange(0, NetworkUser.readOnlyInstancesList.Count - 2);
        LocalUserManager.readOnlyLocalUsersList.Clear();
        LocalUserManager.readOnlyLocalUsersList.Add(new LocalUser { currentNetworkUser = host });
    }
    private static NetworkUser Join(string name)
    {
        NetworkUser user = NetworkUser.Join(name);
        foreach (ItemDef item in new[] { RoR2Content.Items.ScrapGreen, RoR2Content.Items.CaptainDefenseMatrix, RoR2Content.Items.ExtraLifeConsumed })
        {
            user.master.inventory.GiveItem(item.itemIndex);
        }
        user.master.inventory.GiveItem(RoR2Content.Items.Syringe.itemIndex, 40);
        user.master.inventory.SetEquipmentIndex(RoR2Content.Equipment.Scanner.equipmentIndex);
        return user;
    }
    // What a console line typed by the user (null: the server's own console) prints, once every frame it started has run.
    private static string Type(NetworkUser user, string line)
    {
        return Printed(() => RoR2.Console.instance.SubmitCmd(user, line));
    }
    private static string Say(NetworkUser user, string text)
    {
        return Type(user, $"say \"{text}\"");
    }
    private static string Printed(Action action)
    {
        StringWriter output = new StringWriter();
        System.Console.SetOut(output);
        action();
        while (GameObject.Step())
        {
        }
        return output.ToString();
    }
    private static int Count(NetworkUser user, ItemDef item)
    {
        return user.master.inventory.GetItemCount(item.itemIndex);
    }
    [Fact]
    public void LoadingLogsThroughTheLogger()
    {
        Assert.Contains("[Info   :Dropitem] dropitem loaded", loaded);
    }
    [Fact]
    public void ChatThatIsNoCommandReachesSayUnchanged()
    {
        Assert.Equal("chat: Bob: hello world" + Environment.NewLine, Say(bob, "hello world"));
        Assert.Equal("chat: Bob: /dance now" + Environment.NewLine, Say(bob, "/dance now"));
    }
    [Fact]
    public void DropDropsTheItemFromTheSender()
    {
        string printed = Say(bob, "/d scrapg");
        Assert.Contains($"droplet: Item Scrap, Green from {bob.GetCurrentBody().transform.position}", printed);
        Assert.Contains("Dropped 1 <color=#7FE54C>Item Scrap, Green</color> from </color><color=#AAE6F0>Bob", printed);
        Assert.Equal(0, Count(bob, RoR2Content.Items.ScrapGreen));
    }
    [Fact]
    public void DropFromAnotherPlayerDropsAtMostThirty()
    {
        string printed = Say(host, "/dropitem syringe Bob");
        Assert.Equal(30, Regex.Matches(printed, "droplet: Soldier's Syringe").Count);
        Assert.Contains("Host</color> is dropping 30", printed);
        Assert.Equal(10, Count(bob, RoR2Content.Items.Syringe));
    }
    [Fact]
    public void DropHelpsAndRefuses()
    {
        Assert.Contains("/d itemname playername", Type(bob, "say /d"));
        Assert.Contains("/d itemname playername", Say(bob, "/d help"));
        Assert.Contains("Could not find specified </color>player", Say(bob, "/d scrapg Zed"));
        Assert.Contains("Could not find item '<color=#ff4646>hoof", Say(bob, "/d hoof"));
        Assert.Contains("Defensive Microbots</color><color=#FF8282> is not dropable", Say(bob, "/d microbots"));
        Assert.Equal(1, Count(bob, RoR2Content.Items.CaptainDefenseMatrix));
        Assert.Contains("droplet: Dio's Best Friend (Consumed)", Say(bob, "/d dio"));
    }
    [Fact]
    public void DropEquipmentThenRefusesWhenNoneIsLeft()
    {
        Assert.Contains("droplet: Radar Scanner", Say(bob, "/d equip"));
        Assert.Contains("Target does not have an", Say(bob, "/d e"));
        Assert.Contains("droplet: Radar Scanner", Say(host, "/d radar"));
    }
    [Fact]
    public void DropAllDropsEveryDropableItemThenTheEquipment()
    {
        string printed = Say(host, "/d all Bob");
        Assert.Contains("Host</color> is dropping all items from </color><color=#AAE6F0>Bob", printed);
        Assert.Equal(43, Regex.Matches(printed, "droplet: ").Count);
        Assert.EndsWith($"droplet: Radar Scanner from {host.GetCurrentBody().transform.position}" + Environment.NewLine, printed);
        Assert.Equal(new[] { RoR2Content.Items.CaptainDefenseMatrix.itemIndex }, bob.master.inventory.itemAcquisitionOrder);
    }
    [Fact]
    public void BlockTogglesAndBlockedPlayersCannotDrop()
    {
        Assert.Contains("Blocked <color=#AAE6F0>Bob", Say(host, "/block Bob"));
        Assert.Contains("You are blocked", Say(bob, "/d scrapg"));
        Assert.Contains("Unblocked <color=#AAE6F0>Bob", Say(host, "/unblock Bob"));
        Assert.Contains("droplet: Item Scrap, Green", Say(bob, "/d scrapg"));
    }
    [Fact]
    public void BlockHelpsAndRefusesNonHostSelfAndUnknownPlayers()
    {
        Assert.Contains("/block playername", Type(host, "say /block"));
        Assert.Contains("Sender is not host", Say(bob, "/b Host"));
        Assert.Contains("Can not block self", Say(host, "/blockuser Host"));
        Assert.Contains("Could not find specified </color>player", Say(host, "/block Zed"));
    }
    [Fact]
    public void ConsoleCommandsDropAndBlockThroughTheLog()
    {
        Assert.Contains("Host</color> is dropping 1", Type(host, "dropitem scrapg 1"));
        Assert.Equal(0, Count(bob, RoR2Content.Items.ScrapGreen));
        Assert.Contains("Error: Requires at least 1 argument", Type(host, "dropitem"));
        Assert.Contains("Blocked <color=#AAE6F0>Bob", Type(host, "blockuser Bob"));
    }
}
