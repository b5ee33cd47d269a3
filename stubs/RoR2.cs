// Stand-in for Risk of Rain 2 and its hook assembly (On.RoR2): only what Dropitem calls, done plainly.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;

namespace RoR2
{
    public class Run
    {
        public static Run instance;
    }
    public struct NetworkUserId
    {
        public int value;
    }
    public class NetworkUser : MonoBehaviour
    {
        public static List<NetworkUser> readOnlyInstancesList = new List<NetworkUser>();
        private static int joined;
        public NetworkUserId id;
        public string userName;
        public CharacterMaster master = new CharacterMaster();
        public PlayerCharacterMasterController masterController;
        public CharacterBody body;
        public CharacterBody GetCurrentBody() => body;
        // A player joins with an empty inventory and a body of its own.
        public static NetworkUser Join(string userName)
        {
            NetworkUser user = new GameObject { name = userName }.AddComponent<NetworkUser>();
            user.id.value = ++joined;
            user.userName = userName;
            user.masterController = new PlayerCharacterMasterController { networkUser = user };
            user.body = new GameObject { name = userName + "Body" }.AddComponent<CharacterBody>();
            user.body.transform.position.x = joined;
            readOnlyInstancesList.Add(user);
            return user;
        }
    }
    public class CharacterMaster
    {
        public Inventory inventory = new Inventory();
    }
    public class CharacterBody : MonoBehaviour
    {
    }
    public class PlayerCharacterMasterController
    {
        public NetworkUser networkUser;
        public string GetDisplayName() => networkUser.userName;
    }
    public class LocalUser
    {
        public NetworkUser currentNetworkUser;
    }
    public static class LocalUserManager
    {
        public static List<LocalUser> readOnlyLocalUsersList = new List<LocalUser>();
        public static LocalUser GetFirstLocalUser() => readOnlyLocalUsersList.FirstOrDefault();
    }
    public class Inventory
    {
        public List<ItemIndex> itemAcquisitionOrder = new List<ItemIndex>();
        private Dictionary<ItemIndex, int> itemStacks = new Dictionary<ItemIndex, int>();
        private EquipmentIndex equipmentIndex = EquipmentIndex.None;
        public void GiveItem(ItemIndex itemIndex, int count = 1)
        {
            if (GetItemCount(itemIndex) == 0)
            {
                itemAcquisitionOrder.Add(itemIndex);
            }
            itemStacks[itemIndex] = GetItemCount(itemIndex) + count;
        }
        public void RemoveItem(ItemIndex itemIndex, int count = 1)
        {
            // Removing an item that was never given throws here. Removing more than is held leaves
            // a negative count that stays listed in itemAcquisitionOrder. The game instead limits
            // the removal to the count held.
            itemStacks[itemIndex] -= count;
            if (itemStacks[itemIndex] == 0)
            {
                itemAcquisitionOrder.Remove(itemIndex);
            }
        }
        public int GetItemCount(ItemIndex itemIndex) => itemStacks.TryGetValue(itemIndex, out int count) ? count : 0;
        public EquipmentIndex GetEquipmentIndex() => equipmentIndex;
        public void SetEquipmentIndex(EquipmentIndex newEquipmentIndex) => equipmentIndex = newEquipmentIndex;
    }
    public enum ItemIndex { None = -1 }
    public enum EquipmentIndex { None = -1 }
    public enum ItemTier { Tier1, Tier2, Tier3, NoTier }
    public class PickupDef
    {
        public string nameToken;
        public Color baseColor;
    }
    public class ItemDef : PickupDef
    {
        public ItemIndex itemIndex;
        public ItemTier tier;
    }
    public class EquipmentDef : PickupDef
    {
        public EquipmentIndex equipmentIndex;
    }
    public static class ItemCatalog
    {
        private static List<ItemDef> itemDefs = new List<ItemDef>();
        private static Color[] tierColors = { new Color(1f, 1f, 1f), new Color(0.5f, 0.9f, 0.3f), new Color(0.9f, 0.3f, 0.3f), new Color(0.5f, 0.5f, 0.5f) };
        /// <summary>
        /// An index outside the catalog, such as ItemIndex.None, throws here, whereas the game's
        /// GetItemDef returns null.
        /// </summary>
        public static ItemDef GetItemDef(ItemIndex itemIndex) => itemDefs[(int)itemIndex];
        internal static ItemDef Add(string name, ItemTier tier)
        {
            itemDefs.Add(new ItemDef { itemIndex = (ItemIndex)itemDefs.Count, nameToken = Language.Add(name), tier = tier, baseColor = tierColors[(int)tier] });
            return itemDefs.Last();
        }
    }
    public static class EquipmentCatalog
    {
        private static List<EquipmentDef> equipmentDefs = new List<EquipmentDef>();
        public static EquipmentDef GetEquipmentDef(EquipmentIndex equipmentIndex) => equipmentDefs[(int)equipmentIndex];
        internal static EquipmentDef Add(string name)
        {
            equipmentDefs.Add(new EquipmentDef { equipmentIndex = (EquipmentIndex)equipmentDefs.Count, nameToken = Language.Add(name), baseColor = new Color(1f, 0.5f, 0f) });
            return equipmentDefs.Last();
        }
    }
    public static class RoR2Content
    {
        public static class Items
        {
            public static ItemDef Syringe = ItemCatalog.Add("Soldier's Syringe", ItemTier.Tier1);
            public static ItemDef ScrapGreen = ItemCatalog.Add("Item Scrap, Green", ItemTier.Tier2);
            public static ItemDef CaptainDefenseMatrix = ItemCatalog.Add("Defensive Microbots", ItemTier.Tier3);
            public static ItemDef ExtraLifeConsumed = ItemCatalog.Add("Dio's Best Friend (Consumed)", ItemTier.NoTier);
        }
        public static class Equipment
        {
            public static EquipmentDef Scanner = EquipmentCatalog.Add("Radar Scanner");
        }
    }
    public static class DLC1Content
    {
        public static class Items
        {
            public static ItemDef ExtraLifeVoidConsumed = ItemCatalog.Add("Pluripotent Larva (Consumed)", ItemTier.NoTier);
            public static ItemDef FragileDamageBonusConsumed = ItemCatalog.Add("Watch (Broken)", ItemTier.NoTier);
            public static ItemDef HealingPotionConsumed = ItemCatalog.Add("Empty Bottle", ItemTier.NoTier);
            public static ItemDef RegeneratingScrapConsumed = ItemCatalog.Add("Regenerating Scrap (Consumed)", ItemTier.NoTier);
        }
    }
    public static class Language
    {
        private static Dictionary<string, string> english = new Dictionary<string, string>();
        public static string GetString(string token) => english[token];
        internal static string Add(string name)
        {
            string token = "TOKEN_" + english.Count;
            english[token] = name;
            return token;
        }
    }
    public struct PickupIndex
    {
        /// <summary>
        /// PickupIndex carries its definition directly here, whereas in the game it is a number
        /// that PickupCatalog resolves.
        /// </summary>
        internal PickupDef pickupDef;
    }
    public static class PickupCatalog
    {
        public static PickupIndex FindPickupIndex(ItemIndex itemIndex) => new PickupIndex { pickupDef = ItemCatalog.GetItemDef(itemIndex) };
        public static PickupIndex FindPickupIndex(EquipmentIndex equipmentIndex) => new PickupIndex { pickupDef = EquipmentCatalog.GetEquipmentDef(equipmentIndex) };
        public static PickupDef GetPickupDef(PickupIndex pickupIndex) => pickupIndex.pickupDef;
    }
    public static class PickupDropletController
    {
        public static void CreatePickupDroplet(PickupIndex pickupIndex, Vector3 position, Vector3 velocity)
        {
            // Only a log line is written, and velocity is ignored. The game spawns a droplet
            // object that flies from position with that velocity.
            Debug.Log($"droplet: {Language.GetString(pickupIndex.pickupDef.nameToken)} from {position}");
        }
    }
    public static class Util
    {
        public static string GenerateColoredString(string str, Color32 color) => $"<color=#{color.r:X2}{color.g:X2}{color.b:X2}>{str}</color>";
    }
    public static class Chat
    {
        public class UserChatMessage
        {
            public GameObject sender;
            public string text;
            public override string ToString() => $"{sender?.name}: {text}";
        }
        public class SimpleChatMessage
        {
            public string baseToken;
            public override string ToString() => baseToken;
        }
        /// <summary>
        /// The message only goes to standard output through Debug.Log; it is not sent to clients as
        /// the game does.
        /// </summary>
        public static void SendBroadcastChat(object message) => Debug.Log("chat: " + message);
    }
    public enum ConVarFlags { ExecuteOnServer, SenderMustBeServer }
    public class ConCommandAttribute : Attribute
    {
        public string commandName;
        public ConVarFlags flags;
        public string helpText;
    }
    public struct ConCommandArgs
    {
        public NetworkUser sender;
        public List<string> userArgs;
        public int Count => userArgs.Count;
        public string this[int i] => userArgs[i];
    }
    public class Console
    {
        public static Console instance;
        public struct CmdSender
        {
            public NetworkUser networkUser;
        }
        // Splits a typed line into words (double quotes keep words together) and runs it through the RunCmd hooks.
        public void SubmitCmd(NetworkUser sender, string cmd)
        {
            List<string> words = Regex.Matches(cmd, "\"([^\"]*)\"|\\S+").Cast<Match>().Select(match => match.Groups[1].Success ? match.Groups[1].Value : match.Value).ToList();
            On.RoR2.Console.Hooked((self, cmdSender, name, args) => self.RunCmd(cmdSender, name, args))(this, new CmdSender { networkUser = sender }, words[0], words.Skip(1).ToList());
        }
        private void RunCmd(CmdSender sender, string concommandName, List<string> userArgs)
        {
            string game = typeof(Console).Assembly.GetName().Name;
            MethodInfo command = AppDomain.CurrentDomain.GetAssemblies()
                .Where(assembly => assembly.GetName().Name == game || assembly.GetReferencedAssemblies().Any(name => name.Name == game))
                .SelectMany(assembly => assembly.GetTypes())
                .SelectMany(type => type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                .FirstOrDefault(method => method.GetCustomAttribute<ConCommandAttribute>()?.commandName == concommandName);
            if (command == null)
            {
                Debug.LogError($"Command \"{concommandName}\" not found.");
                return;
            }
            // The command's flags are never checked here, and commands are found by scanning
            // assemblies on every call. The game uses those flags to forward commands to the
            // server and to refuse senders that are not the server.
            command.Invoke(null, new object[] { new ConCommandArgs { sender = sender.networkUser, userArgs = userArgs } });
        }
        [ConCommand(commandName = "say")]
        private static void CCSay(ConCommandArgs args)
        {
            Chat.SendBroadcastChat(new Chat.UserChatMessage { sender = args.sender?.gameObject, text = args[0] });
        }
    }
}

namespace On.RoR2
{
    public static class Console
    {
        public delegate void orig_RunCmd(global::RoR2.Console self, global::RoR2.Console.CmdSender sender, string concommandName, List<string> userArgs);
        public delegate void hook_RunCmd(orig_RunCmd orig, global::RoR2.Console self, global::RoR2.Console.CmdSender sender, string concommandName, List<string> userArgs);
        public static event hook_RunCmd RunCmd;
        // Wraps orig in each hook added, the last one outermost, each running the next as its orig.
        internal static orig_RunCmd Hooked(orig_RunCmd orig)
        {
            foreach (hook_RunCmd hook in RunCmd?.GetInvocationList() ?? new Delegate[0])
            {
                orig_RunCmd next = orig;
                orig = (self, sender, concommandName, userArgs) => hook(next, self, sender, concommandName, userArgs);
            }
            return orig;
        }
    }
}
