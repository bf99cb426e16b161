/*
 * Keeps the user's server items and indexes them two ways. Unworn items go into ItemInfo buckets
 * keyed by static item ID, and worn items go into lists keyed by the unit wearing them.
 * UpdateItems and UpdateExistingItems both rebuild these indexes, fill each item's stat ID and
 * value from static data, and then pass the worn-item map to OnItemsBonusUpdate listeners.
 * ItemInfo pairs one static item with the server copies of it the user holds unworn.
 */
using System.Collections.Generic;
using ServerResponces;


public class ItemsData
{
    private Item[]              userItems;
   
    private Dictionary<int, ItemInfo> items;
    private Dictionary<int, List<Item>> clothedItems; 
    
    
    public Item[] UserItems { get { return userItems; } }
    public int                  Count     { get { return userItems == null ? 0 : userItems.Length; } }

    public ActionObserver<Dictionary<int, List<Item>>> OnItemsBonusUpdate = new ActionObserver<Dictionary<int, List<Item>>>();
    
    public void UpdateItems(Item[] userItems)
    {
        this.userItems = userItems;
        ResetDictionarys();
    }

    /// <summary>
    /// Replaces the entry with the same id. If no id matches, nothing is replaced, but the indexes
    /// are still rebuilt.
    /// </summary>
    public void UpdateExistingItems(Item itemsToUpdate)
    {
        for (int i = 0; i < UserItems.Length; i++)
        {
            if (itemsToUpdate.id == UserItems[i].id)
            {
                UserItems[i] = itemsToUpdate;
                break;
            }
        }

        ResetDictionarys();
    }

    private void ResetDictionarys()
    {
        // The worn-item map is recreated on every rebuild, while the ItemInfo buckets are only
        // emptied by ResetItems.
        clothedItems = new Dictionary<int, List<Item>>();
        ResetItems();
        for (int i = 0; i < userItems.Length; i++)
        {
            StaticClasses.Item staticInfo = StaticData.Instance.Get.GetItem(userItems[i].item_id);
            userItems[i].itemStatID       = staticInfo.stats.item_stat_id;
            userItems[i].itemStatVal      = staticInfo.stats.value;
            // A user_unit_id of 0 means no unit wears the item, so it goes to the bucket of its
            // static item.
            if (userItems[i].user_unit_id == 0)
            {
                items[userItems[i].item_id].AddServerItem(userItems[i]);
            }
            else
            {
                clothedItems.AddToList(userItems[i].user_unit_id, userItems[i]);
            }
        }
        OnItemsBonusUpdate.NotifyListeners(clothedItems);
    }

    /// <summary>
    /// The first call builds one ItemInfo per static item. Later calls empty the existing buckets
    /// by walking keys 1 to the static item count, so static item IDs must run consecutively from
    /// 1.
    /// </summary>
    private void ResetItems()
    {
        if (items == null)
        {
            items = new Dictionary<int, ItemInfo>();
            var allItems =  StaticData.Instance.Get.GetAllItems();
            for(int i = 0; i < allItems.Length; i++) this.items.Add(allItems[i].id, new ItemInfo(allItems[i]));
        }
        else
        {
            int staticItemsCount = StaticData.Instance.Get.GetAllItems().Length;
            for (int i = 1; i <= staticItemsCount; i++)
            {
                items[i].ResetData();
            }
        }
    }

    /// <summary>
    /// Items are grouped eight per level by consecutive static IDs, so level 2 covers IDs 9 to 16.
    /// Only items the user holds unworn are returned.
    /// </summary>
    public List<ItemInfo> GetItemsByLevel(int level)
    {
        int itemsInLvl = 8;
        int maxItemID = itemsInLvl * level;

        List<ItemInfo> levelItems = new List<ItemInfo>();
        for (int i = (level - 1) * itemsInLvl; i < maxItemID; i++)
        {
            if (items[i+1].IsUserHaveItem)
            {
                levelItems.Add(items[i+1]);
            }
        }

        return levelItems;
    }

    public List<Item> GetUnitItems(int userUnitID)
    {
        return clothedItems.ContainsKey(userUnitID) ? clothedItems[userUnitID] : null;
    }

    public ItemInfo GetItem(int itemID)
    {
        return items[itemID];
    }

    /// <summary>
    /// Zero-based level from the ID: IDs 1 to 8 give 0 and 9 to 16 give 1. GetItemsByLevel, in
    /// contrast, takes a one-based level.
    /// </summary>
    public static int GetItemLevel(int itemID)
    {
        return (itemID-1) / 8;
    }

    /// <summary>
    /// Returns the items added since PlayerData.CacheResources, taken as the last entries of
    /// userItems. For example, 12 items with 3 more than cached gives entries 9 to 11. This relies
    /// on new items sitting at the end of the array.
    /// </summary>
    public Item[] GetNewItems()
    {
        int length = Count - PlayerData.Instance.GetResDifference().itemsCount;
        
        Item[] items = new Item[PlayerData.Instance.GetResDifference().itemsCount];

        for (int i = length, j = 0; i < Count; i++, j++)
        {
            items[j] = userItems[i];
        }

        return items;
    }
}

public class ItemInfo
{
    private StaticClasses.Item staticItemData;
    private List<ServerResponces.Item> serverItemData;

    public ItemInfo(StaticClasses.Item staticItemData)
    {
        this.staticItemData = staticItemData;
        serverItemData = new List<ServerResponces.Item>();
    }

    public void ResetData()
    {
        serverItemData = new List<ServerResponces.Item>();
    }

    public void AddServerItem(ServerResponces.Item item)
    {
        serverItemData.Add(item);
    }

    /// <summary>
    /// First unworn copy; the bucket must hold at least one.
    /// </summary>
    public ServerResponces.Item FreeServerItem { get { return serverItemData[0]; } }

    public bool IsUserHaveItem
    {
        get { return serverItemData.Count > 0; }
    }

    public int ItemsCount { get { return serverItemData.Count; } }

    public int ItemID
    {
        get { return staticItemData.id; }
    }

    /// <summary>
    /// The argument is the number of copies already placed, so calls with 0, 1 and 2 hand out
    /// different copies.
    /// </summary>
    public ServerResponces.Item GetFreeItem(int placedItemsCount)
    {
        return serverItemData[placedItemsCount];
    }
}
