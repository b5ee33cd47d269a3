/*
 * Drops a player's inventory one piece per physics step. Each FixedUpdate drops and removes a
 * single item from the first dropable stack in acquisition order. Once no dropable stack is left,
 * it drops the equipment, if there is any, and destroys its own GameObject. Assign must run before
 * the first FixedUpdate, because target and bodytransform are set only there.
 */
using RoR2;
using UnityEngine;

namespace Dropitem
{
    class DropAll : MonoBehaviour
    {
        private NetworkUser target;
        private Transform bodytransform;
        public void Assign(NetworkUser target, NetworkUser sender, Transform bodytransform)
        {
            this.target = target;
            this.bodytransform = bodytransform;
        }
        private void FixedUpdate()
        {
            Inventory inventory = target.master.inventory;
            foreach (ItemIndex itemIndex in inventory.itemAcquisitionOrder)
            {
                if (!ItemCommand.NotDropable(ItemCatalog.GetItemDef(itemIndex)))
                {
                    Drop(PickupCatalog.FindPickupIndex(itemIndex));
                    inventory.RemoveItem(itemIndex, 1);
                    // Returning here ends the enumeration at once, because RemoveItem can take the
                    // index out of itemAcquisitionOrder, the list being enumerated, when its stack
                    // reaches zero.
                    return;
                }
            }
            if (inventory.GetEquipmentIndex() != EquipmentIndex.None)
            {
                Drop(PickupCatalog.FindPickupIndex(inventory.GetEquipmentIndex()));
                inventory.SetEquipmentIndex(EquipmentIndex.None);
            }
            Destroy(gameObject);
        }
        private void Drop(PickupIndex pickupIndex)
        {
            // The launch velocity is 15 units up plus 7 along the body's facing.
            PickupDropletController.CreatePickupDroplet(pickupIndex, bodytransform.position, (Vector3.up * 15f) + (bodytransform.forward * 7f));
        }
    }
}
