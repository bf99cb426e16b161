/*
 * Storyline step with a description and its results. Each result grants gold, gems and experience
 * and names, through opening_storyline_id, the storyline it opens.
 */
using System;

namespace StaticClasses
{
    [Serializable]
    public struct StoryLine
    {
        public int id;
        public string description;
        public StoryLineResult[] results;
    }

    [Serializable]
    public struct StoryLineResult
    {
        public int id;
        public string name;
        public string description;
        public int storyline_id;
        public int reward_gold;
        public int reward_gems;
        public int reward_exp;
        public int opening_storyline_id;
    }
}
