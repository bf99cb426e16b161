/*
 * Tax coefficient for the hour range hour_from to hour_to.
 */
namespace StaticClasses
{
    [System.Serializable]
    public struct Tax
    {
        public int id;
        public int hour_from;
        public int hour_to;
        public float koeff;
    }
}
