/*
 * A BepInEx plugin hooks the game console so that, on the server during a run, chat messages
 * starting with "/" can drop items or block players. A recognised chat command is echoed back to
 * chat, handed to ItemCommand, and the string it returns is broadcast as a chat message. Drop_item
 * resolves a target player and an item or equipment, spawns pickup droplets at a body, and removes
 * what it dropped from the inventory. BlockUser toggles entries in a shared static list that
 * Drop_item checks first. Two console commands call the same two methods and write their replies
 * to the Unity log instead of chat.
 */
using BepInEx;
using BepInEx.Configuration;
using RoR2;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

namespace Dropitem
{
    [BepInPlugin("dropitemguid", "Dropitem", "1.3.0")]
    public class Dropitem : BaseUnityPlugin
    {
        private void Awake()
        {
            log.start(Logger);
            // Every console command now passes through hook_RunCmd, so any path it does not handle
            // must still call orig, or that command would stop working.
            On.RoR2.Console.RunCmd += hook_RunCmd;
            log.info("dropitem loaded");
        }

        private static void hook_RunCmd(On.RoR2.Console.orig_RunCmd orig, RoR2.Console self, RoR2.Console.CmdSender sender, string concommandName, List<string> userArgs)
        {
            // Clients, commands issued outside a run, and every command other than "say" skip the
            // whole block and reach orig at the bottom unchanged.
            if ((NetworkServer.active && (Run.instance != null)) && concommandName.Equals("say", StringComparison.InvariantCultureIgnoreCase))
            {
                string text = userArgs.FirstOrDefault();
                // Ordinary chat is passed to the original "say" untouched. Handled slash commands
                // return without calling orig, so the typed message would never show in chat
                // unless it is re-broadcast below.
                if (string.IsNullOrWhiteSpace(text) || !text.StartsWith("/"))
                {
                    orig(self, sender, concommandName, userArgs);
                    return;
                }
                // Splitting on single spaces turns "/d scrapg Bob" into given_cmd "d" and
                // given_args ["scrapg", "Bob"]. A double space yields an empty first argument,
                // which the help checks treat like a missing one.
                var splits = text.Split(' ');
                var given_cmd = splits.FirstOrDefault().Substring(1);
                var given_args = splits.Skip(1).ToArray();
                if (given_cmd.ToUpperInvariant() == "DROP" | given_cmd.ToUpperInvariant() == "D" | given_cmd.ToUpperInvariant() == "DROPITEM")
                {
                    // Re-broadcasts the player's own line under their name, because the original
                    // "say" is not run for this command.
                    Chat.SendBroadcastChat(new Chat.UserChatMessage
                    {
                        sender = sender.networkUser.gameObject,
                        text = text
                    });
                    if (given_args.Length == 0 || given_args[0]=="" || given_args[0].ToUpperInvariant() == "HELP")
                    {
                        Chat.SendBroadcastChat(new Chat.SimpleChatMessage
                        {
                            baseToken = "<color=#AAE6F0>/d itemname playername\n" +
                            "Items with spaces need to be typed without them:\n" +
                            "Scrap, Green -> scrapg</color>"
                        });
                        return;
                    }
                    // Drop_item reports both success and failure as a coloured string, so the
                    // reply is broadcast either way. Null is handled separately as a fallback.
                    string reply = ItemCommand.Drop_item(sender.networkUser, given_args);
                    if (reply == null)
                    {
                        Chat.SendBroadcastChat(new Chat.SimpleChatMessage
                        {
                            baseToken = "<color=#ff4646>ERROR: null output</color>"
                        });
                    }
                    else
                    {
                        Chat.SendBroadcastChat(new Chat.SimpleChatMessage
                        {
                            baseToken = reply
                        });
                    }
                    return;
                }
                // Block and unblock both reach the same BlockUser call, which toggles the player's
                // state whichever alias was typed.
                if (given_cmd.ToUpperInvariant() == "BLOCK" | given_cmd.ToUpperInvariant() == "BLOCKUSER" | given_cmd.ToUpperInvariant() == "B" | given_cmd.ToUpperInvariant() == "UNBLOCK" | given_cmd.ToUpperInvariant() == "UNBLOCKUSER")
                {
                    Chat.SendBroadcastChat(new Chat.UserChatMessage
                    {
                        sender = sender.networkUser.gameObject,
                        text = text
                    });
                    if (given_args.Length == 0 || given_args[0]=="" || given_args[0].ToUpperInvariant() == "HELP")
                    {
                        Chat.SendBroadcastChat(new Chat.SimpleChatMessage
                        {
                            baseToken = "<color=#AAE6F0>/block playername</color>"
                        });
                        return;
                    }
                    string reply = ItemCommand.BlockUser(sender.networkUser, given_args);
                    if (reply == null)
                    {
                        Chat.SendBroadcastChat(new Chat.SimpleChatMessage
                        {
                            baseToken = "<color=#ff4646>ERROR: null output</color>"
                        });
                    }
                    else
                    {
                        Chat.SendBroadcastChat(new Chat.SimpleChatMessage
                        {
                            baseToken = reply
                        });
                    }
                    return;
                }
            }
            orig(self, sender, concommandName, userArgs);
        }
    }
    class ItemCommand
    {
        /// <summary>
        /// Entries are keyed by NetworkUserId. BlockUser adds and removes them, and Drop_item
        /// refuses any sender found here.
        /// </summary>
        public static List<NetworkUserId> blockedUserIds = new List<NetworkUserId>();
        /// <summary>
        /// These hold colour-tag openers that the replies prefix to their text. Each must be closed
        /// with &lt;/color&gt;. "bold" is only a red colour, used to highlight the name the user
        /// typed.
        /// </summary>
        public const string green   = "<color=#96EBAA>";
        public const string player  = "<color=#AAE6F0>";
        public const string error   = "<color=#FF8282>";
        public const string bold    = "<color=#ff4646>";
        /// <summary>
        /// args[0] is the item name, or "all" or an equipment keyword, and the optional args[1]
        /// names the target player. A null sender comes from the server console. With a null sender
        /// and no player name, inventory stays null and the call ends with the null-inventory
        /// error.
        /// </summary>
        public static string Drop_item(NetworkUser sender, string[] args)
        {
            if (sender != null && blockedUserIds.Contains(sender.id))
            {
                return $"{error}You are blocked from dropping items</color>";
            }
            NetworkUser target = sender;
            Inventory inventory = sender != null ? sender.master.inventory : null;
            if (args.Count() >= 2)
            {
                // Naming a player switches the target to that player, even when the sender is
                // blocked from nothing else. The body used for the drop position below still
                // belongs to the sender.
                target = StringParsers.GetNetUserFromString(args[1]);
                if (target == null)
                {
                    return $"{error}Could not find specified </color>player{error} '{bold}{args[1]}</color>'</color>";
                }
                inventory = target == null ? inventory : target.master.inventory;
            }
            if (inventory == null)
            {
                return $"{bold}ERROR: null inventory</color>";
            }
            // Droplets spawn at the sender's body, so someone dropping another player's items
            // receives them at their own position. The target's body is used only when there is no
            // sender. A missing body is reported as being dead.
            Transform bodytransform = (sender ?? target).GetCurrentBody()?.gameObject.transform;
            if (bodytransform == null)
            {
                return $"{error}Can not drop items while dead</color>";
            }
            string target_name = $"{player}{target.masterController.GetDisplayName()}</color>";
            string sender_name = $"{player}{sender?.masterController.GetDisplayName() ?? "Server"}</color>";
            PickupIndex pickupIndex;
            string item_name;
            EquipmentIndex equipmentIndex = EquipmentIndex.None;
            ItemIndex itemIndex = ItemIndex.None;
            ItemDef itemDef;
            int item_count;
            // "all" matches case-insensitively and hands off the target, the sender and the body
            // transform to a DropAll component on a new GameObject. This method only reports the
            // start of the drop.
            if (args[0].ToLower()=="all")
            {
                GameObject gameObject = new GameObject
                {
                    name = "DropAll"
                };
                DropAll handler = gameObject.AddComponent<DropAll>();
                handler.Assign(target, sender, bodytransform);
                if (target == sender)
                {
                    return $"{green}Dropping all items from </color>{target_name}";
                }
                else
                {
                    return $"{green}{sender_name} is dropping all items from </color>{target_name}";
                }
            }

            if (args[0].ToLower() == "e" | args[0].ToLower() == "equip" | args[0].ToLower() == "equipment")
            {
                equipmentIndex = inventory.GetEquipmentIndex();
                if (equipmentIndex == EquipmentIndex.None)
                {
                    return $"{error}Target does not have an </color><color=#ff7d00>equipment</color>";
                }
            }
            else
            {
                // A result of ItemIndex.None falls through to the equipment check below, so an
                // equipment name can be typed in place of an item name.
                itemIndex = StringParsers.FindItemInInventory(args[0], inventory);
            }

            if (itemIndex == ItemIndex.None)
            {
                if (equipmentIndex == EquipmentIndex.None)
                {
                    equipmentIndex = inventory.GetEquipmentIndex();
                    // Both the typed name and the equipment's display name go through
                    // ReformatString, and a substring match is enough. Anything that matches
                    // neither an item nor the held equipment ends with the not-found reply.
                    if (equipmentIndex == EquipmentIndex.None || !StringParsers.ReformatString(RoR2.Language.GetString(EquipmentCatalog.GetEquipmentDef(equipmentIndex).nameToken)).Contains(StringParsers.ReformatString(args[0])))
                    {
                        return $"{error}Could not find item '{bold}{args[0]}</color>' in {target_name}{player}'s</color> inventory</color>";
                    }
                }
                pickupIndex = PickupCatalog.FindPickupIndex(equipmentIndex);
                item_name = Util.GenerateColoredString(RoR2.Language.GetString(EquipmentCatalog.GetEquipmentDef(equipmentIndex).nameToken), PickupCatalog.GetPickupDef(pickupIndex).baseColor);
                if (equipmentIndex != inventory.GetEquipmentIndex())
                {
                    return $"{error}Target does not have </color>{bold}{item_name}</color>";
                }
                else
                {
                    // The droplet is thrown upward at 15 and forward at 7 along the body's facing
                    // direction. Clearing the slot afterwards removes the single held equipment.
                    PickupDropletController.CreatePickupDroplet(pickupIndex, bodytransform.position, (Vector3.up * 15f) + (bodytransform.forward * 7f));
                    inventory.SetEquipmentIndex(EquipmentIndex.None);
                    if (target == sender)
                    {
                        return $"{green}Dropped {item_name} from </color>{target_name}";
                    }
                    else
                    {
                        return $"{green}{sender_name} is dropping {item_name} from </color>{target_name}";
                    }
                }
            }
            itemDef = ItemCatalog.GetItemDef(itemIndex);
            pickupIndex = PickupCatalog.FindPickupIndex(itemIndex);
            item_name = Util.GenerateColoredString(RoR2.Language.GetString(itemDef.nameToken), PickupCatalog.GetPickupDef(pickupIndex).baseColor);
            //saftey checks
            if (NotDropable(itemDef))
            {
                return $"{item_name}{error} is not dropable</color>";
            }
            item_count = inventory.GetItemCount(itemIndex);
            if (item_count == 0)
            {
                return $"{error}Target does not have </color>{item_name}";
            }
            // The plural "s" is coloured to match the item name so that the text renders as one
            // coloured word.
            if (item_count > 1)
            {
                item_name += Util.GenerateColoredString("s", PickupCatalog.GetPickupDef(pickupIndex).baseColor);
            }
            // Caps a single drop at 30: with 45 held, 30 droplets spawn, 30 are removed, 15 stay,
            // and the reply says 30.
            if (item_count > 30)
            {
                item_count = 30;
            }

            for (int i = 0; i < item_count; i++)
            {
                PickupDropletController.CreatePickupDroplet(pickupIndex, bodytransform.position, (Vector3.up * 15f) + (bodytransform.forward * 7f));
            }
            // Removes exactly the number spawned, after spawning, so the inventory and the
            // droplets on the ground stay equal.
            inventory.RemoveItem(itemIndex, item_count);
            if (target == sender)
            {
                return $"{green}Dropped {item_count} {item_name} from </color>{target_name}";
            }
            return $"{green}{sender_name} is dropping {item_count} {item_name} from </color>{target_name}";
        }
        /// <summary>
        /// Captain's defense matrix is always refused. Items with no tier are refused except the
        /// five listed consumed variants, which may be dropped. Every item with a tier passes.
        /// </summary>
        public static bool NotDropable(ItemDef itemDef)
        {
            return itemDef == RoR2Content.Items.CaptainDefenseMatrix || (itemDef.tier == ItemTier.NoTier && itemDef!= RoR2Content.Items.ExtraLifeConsumed && itemDef != DLC1Content.Items.ExtraLifeVoidConsumed && itemDef != DLC1Content.Items.FragileDamageBonusConsumed && itemDef != DLC1Content.Items.HealingPotionConsumed && itemDef != DLC1Content.Items.RegeneratingScrapConsumed);
        }
        public static string BlockUser(NetworkUser sender, string[] args)
        {
            // Only the first local user's network user counts as host. On a server with no local
            // user the left side is null, so only a null sender, such as the server console, gets
            // through.
            if (LocalUserManager.GetFirstLocalUser()?.currentNetworkUser != sender)
            {
                return $"{error}Sender is not host</color>";
            }
            NetworkUser target = StringParsers.GetNetUserFromString(args[0]);
            if (target == null)
            {
                return $"{error}Could not find specified </color>player{error} '{bold}{args[0]}</color>'</color>";
            }
            if(target== sender)
            {
                return $"{error}Can not block self</color>";
            }
            NetworkUserId target_id = target.id;
            // Remove returning true means the player was blocked and is now unblocked. Otherwise
            // they are added, so repeating the command flips the state each time.
            if (blockedUserIds.Remove(target_id))
            {
                return $"{green}Unblocked {player}{target.masterController.GetDisplayName()}</color></color>";
            }
            blockedUserIds.Add(target_id);
            return $"{green}Blocked {player}{target.masterController.GetDisplayName()}</color></color>";
        }
        /// <summary>
        /// Replies go to the Unity log rather than chat. At most the first two arguments are
        /// forwarded to Drop_item.
        /// </summary>
        [ConCommand(commandName = "dropitem", flags = ConVarFlags.ExecuteOnServer, helpText = "Drops the specified quantities of an item from a player. Requires at least 1 argument: dropitem {localised_object_name} ({PlayerID:self}|{Playername})")]
        private static void CCDIDropItem(ConCommandArgs args)
        {
            if (args.Count == 0)
            {
                UnityEngine.Debug.LogError("Requires at least 1 argument: dropitem {localised_object_name} ({PlayerID:self}|{Playername})");
                return;
            }
            // A null sender means the server console, which has no player of its own, so a player
            // name is required for Drop_item to find an inventory.
            if (args.sender == null && args.Count < 2)
            {
                UnityEngine.Debug.LogError("Command must be fully qualified on dedicated servers.");
                return;
            }
            string[] args_array;
            if (args.Count < 2)
            {
                args_array = new string[] { args[0] };
            }
            else
            {
                args_array = new string[] { args[0], args[1] };
            }
            // This help check runs after the argument array is built, so "help" is never passed on
            // as an item name.
            if (args[0].ToUpperInvariant() == "HELP")
            {
                UnityEngine.Debug.Log("<color=#AAE6F0>/d itemname playername\n" +
                            "Items with spaces need to be typed without them:\n" +
                            "Scrap, Green -> scrapg</color>");
                return;
            }
            UnityEngine.Debug.Log(Drop_item(args.sender, args_array));
        }
        [ConCommand(commandName = "blockuser", flags = ConVarFlags.SenderMustBeServer, helpText = "Blocks the specified player")]
        private static void CCDIBlockUser(ConCommandArgs args)
        {
            if (args.Count == 0)
            {
                UnityEngine.Debug.LogError("Requires at least 1 argument: blockuser {Playername}");
                return;
            }
            // BlockUser still applies its own host check to args.sender, and only the first
            // argument is forwarded.
            UnityEngine.Debug.Log(BlockUser(args.sender, new string[] { args[0] }));
        }
    }
}
