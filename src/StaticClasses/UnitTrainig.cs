/*
 * Unit training definitions. Each training costs training points, gold and gems and requires a
 * science upgrade. It lists intensities, and their bonuses add to one stat for a training
 * parameter. UnitTrainigRestriction holds separate values for the primary stat and the other
 * stats.
 */
using System;

namespace StaticClasses
{
    [Serializable]
    public struct UnitTrainig
    {
        public int id;
        public string name;
        public string description;
        public int condition_science_branch_upgrade_id;
        public int condition_training_points;
        public int condition_training_gold;
        public int condition_training_gems;
        public UnitTrainigIntensity[] intensity;
    }

    [Serializable]
    public struct UnitTrainigIntensity
    {
        public int id;
        public string name;
        public UnitTrainigIntensityBonus[] bonus;
    }

    /// <summary>
    /// Linked to its intensity through unit_training_intensity_id; stat_bonus here is an int.
    /// </summary>
    [Serializable]
    public struct UnitTrainigIntensityBonus
    {
        public int id;
        public int unit_training_intensity_id;
        public int unit_training_param_id;
        public int stat_id;
        public int stat_bonus;
        public int unit_primary_stat;
    }

    [Serializable]
    public struct UnitTrainigRestriction
    {
        public int id;
        public int primary_stat_value;
        public int other_stats_value;
    }
}
