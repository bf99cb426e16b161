/*
 * One building price tier: a count plus gold and gem conditions.
 */
namespace StaticClasses
{
    [System.Serializable]
    public struct BuildingsPrice
    {
        public int id;
        public int building_id;
        public int count;
        public int condition_gold;
        public int condition_gems;
    }
}
