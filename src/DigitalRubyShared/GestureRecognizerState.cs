/*
 * Lifecycle states a gesture recognizer can be in, from Possible to Ended or Failed.
 */
namespace DigitalRubyShared
{
    public enum GestureRecognizerState
    {
        Possible,
        Began,
        Executing,
        Ended,
        EndPending,
        Failed
    }
}
