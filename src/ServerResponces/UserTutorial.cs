using System;

namespace ServerResponces
{
    /// <summary>
    /// A tutorial step the user has passed.
    /// </summary>
    [Serializable]
    public struct UserTutorial
    {
        public int tutorial_step_id;
    }
}
