/*
 * Inspector entry that ties a key to its images. The padding loosens the score needed to count a
 * match.
 */
using System;
using UnityEngine;

namespace DigitalRubyShared
{
    /// <summary>
    /// An image entry with a key and the images that match it
    /// </summary>
    [Serializable]
    public struct ImageGestureRecognizerComponentScriptImageEntry
    {
        [Tooltip("Key")]
        public string Key;

        [Tooltip("Comma separated list of hex format ulong for each row, separated by newlines.")]
        [TextArea(1, 8)]
        public string Images;

        /// <summary>
        /// The slider keeps padding between 0 and 0.5; 0 means the score gets no padding.
        /// </summary>
        [Tooltip("Score padding, makes it easier to match")]
        [Range(0.0f, 0.5f)]
        public float ScorePadding;
    }
}
