/*
 * Exception with no message, caught while loading the inventory.
 */
using System;

namespace DalriVex.FlatArmy2.Character.Inventory
{
    internal class ItemNotFoundException : Exception
    {
        public ItemNotFoundException()
        {
        }
    }
}
