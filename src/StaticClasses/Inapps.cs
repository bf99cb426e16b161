/*
 * In-app package: store package id, price, and the gems, gold, hourly tax, points and dust it
 * grants.
 */
using System;

namespace StaticClasses
{
    [Serializable]
    public struct Inapps
    {
        public int id;
        public string package_id;
        public int gems;
        public int gold;
        public int gold_tax_hour;
        public int quest_points;
        public int training_points;
        public int magic_dust;
        public int price;
    }
}
