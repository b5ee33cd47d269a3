/*
 * Resolves typed text to players and items by loose substring matching. Both sides pass through
 * ReformatString, which lowercases and keeps only letters and digits, so "scrapg" is found in
 * "itemscrapgreen". An item lookup falls back to ItemIndex.None when nothing matches.
 */
using RoR2;
using System.Linq;

namespace Dropitem
{
    class StringParsers
    {
        public static string ReformatString(string text)
        {
            return new string(text.ToLowerInvariant().Where(char.IsLetterOrDigit).ToArray());
        }
        public static NetworkUser GetNetUserFromString(string text)
        {
            var users = NetworkUser.readOnlyInstancesList;
            // A number in range is a zero-based index into join order, so "1" is the second player
            // to join. Any other text falls through to name matching.
            if (int.TryParse(text, out int index) && index >= 0 && index < users.Count)
            {
                return users[index];
            }
            return users.FirstOrDefault(user => ReformatString(user.userName).Contains(ReformatString(text)));
        }
        public static ItemIndex FindItemInInventory(string text, Inventory inventory)
        {
            // Only items the inventory holds are searched, and the earliest acquired match wins.
            return inventory.itemAcquisitionOrder
                .Where(itemIndex => ReformatString(RoR2.Language.GetString(ItemCatalog.GetItemDef(itemIndex).nameToken)).Contains(ReformatString(text)))
                .DefaultIfEmpty(ItemIndex.None).First();
        }
    }
}
