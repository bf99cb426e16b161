using System;

namespace ServerResponces
{
    /// <summary>
    /// A clan as embedded in chat messages: id (0 = no clan) and its flag.
    /// </summary>
    [Serializable]
    public struct ClanModel
    {
        public int id;
        public int emblem_form;
        public int emblem_color;
    }
}
