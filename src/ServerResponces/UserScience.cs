using System;

namespace ServerResponces
{
    /// <summary>
    /// One science upgrade the user has opened; for unit science is_active marks the chosen one.
    /// </summary>
    [Serializable]
    public struct UserScience
    {
        public int id;
        public int science_branch_id;
        public int upgrade_id;
        public bool is_active;
    }
}
