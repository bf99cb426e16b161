/*
 * Event definition: a difficulty plus min and max ranges for gold and gem rewards.
 */
namespace StaticClasses
{
    [System.Serializable]
    public struct Events
    {
        public int id;
        public int difficulty;
        public int reward_gold_min;
        public int reward_gold_max;
        public int reward_gems_min;
        public int reward_gems_max;
    }
}
