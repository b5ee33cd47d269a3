// The host's part: the stand-in game with three players, Carl spectating, and Dropitem loaded; runs "<player> <console line>" from standard input.
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

// The server flag, the run and the console all exist before any player joins or the plugin is
// added.
NetworkServer.active = true;
Run.instance = new Run();
RoR2.Console.instance = new RoR2.Console();
// Host and Bob join first and second, so Join puts their bodies at x = 1 and x = 2.
foreach (string name in new[] { "Host", "Bob" })
{
    Inventory inventory = NetworkUser.Join(name).master.inventory;
    // Each of them gets 32 Syringes, which the tests see dropped as 30 and then 2.
    inventory.GiveItem(RoR2Content.Items.Syringe.itemIndex, 32);
    inventory.GiveItem(RoR2Content.Items.ScrapGreen.itemIndex);
    inventory.GiveItem(RoR2Content.Items.CaptainDefenseMatrix.itemIndex);
    inventory.GiveItem(RoR2Content.Items.ExtraLifeConsumed.itemIndex);
    inventory.SetEquipmentIndex(RoR2Content.Equipment.Scanner.equipmentIndex);
}
// Carl joins third with no body, the case the tests expect to be refused as dead.
NetworkUser.Join("Carl").body = null;
LocalUserManager.readOnlyLocalUsersList.Add(new LocalUser { currentNetworkUser = NetworkUser.readOnlyInstancesList[0] });
new GameObject { name = "BepInEx" }.AddComponent<Dropitem.Dropitem>();
for (string line; (line = System.Console.ReadLine()) != null;)
{
    string[] words = line.Split(' ', 2);
    NetworkUser sender = NetworkUser.readOnlyInstancesList.Find(user => user.userName == words[0]);
    // When the first word names no player, sender is null and the whole line is submitted, so
    // "dropitem scrapg Bob" runs as a server console command.
    RoR2.Console.instance.SubmitCmd(sender, sender == null ? line : words[1]);
    // Frames are stepped until no live component defines FixedUpdate, so any drop this line starts
    // finishes before the next line is read.
    while (GameObject.Step())
    {
    }
}
