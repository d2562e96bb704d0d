/*
 * A padded button that describes what to confiscate: either every item in the given storage types,
 * or one specific item.
 */
using System.Collections.Generic;

using LoneWolf.Droid.BL;
using LoneWolf.Droid.UIL.Controls;

namespace LoneWolf.Droid.UIL.Buttons
{
    public class ConfiscateItemsButton : ButtonWithPadding
    {
        public List<StorageType> ConfiscatedStorageTypes { get; set; }
        public Item ConfiscatedItem { get; set; }
        /* Confiscates all items from a given storage type(s).
         */
        public ConfiscateItemsButton(List<StorageType> confiscatedStorageTypes) : base()
        {
            ConfiscatedStorageTypes = confiscatedStorageTypes;
        }

        /// <summary>
        /// This form takes a single item and leaves ConfiscatedStorageTypes null, just as the list
        /// form leaves ConfiscatedItem null.
        /// </summary>
        public ConfiscateItemsButton(Item item) : base()
        {
            ConfiscatedItem = item;
        }
    }
}
