using RoR2;
using UnityEngine;

namespace Dropitem
{
    class DropAll : MonoBehaviour
    {
        private NetworkUser target;
        private Transform cameratransform;
        public void Assign(NetworkUser target, NetworkUser sender, Transform cameratransform)
        {
            this.target = target;
            this.cameratransform = cameratransform;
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
            PickupDropletController.CreatePickupDroplet(pickupIndex, cameratransform.position, (Vector3.up * 15f) + (cameratransform.forward * 7f));
        }
    }
}
