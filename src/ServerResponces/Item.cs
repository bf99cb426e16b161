using System;

namespace ServerResponces
{
    /// <summary>
    /// One item the user owns; user_unit_id names the unit wearing it, 0 when free. itemStatID and
    /// itemStatVal are copied from the static item on the client.
    /// </summary>
    [Serializable]
    public class Item
    {
        public int id;
        public int item_id;
        public int user_unit_id;
        public int user_unit_slot;
        public int itemStatID;
        public float itemStatVal;
    }
}
