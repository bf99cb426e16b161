/*
 * Callback that receives the recognizer that changed and the touches in that update.
 */
using System.Collections.Generic;

namespace DigitalRubyShared
{
    public delegate void GestureRecognizerUpdated(GestureRecognizer gesture, ICollection<GestureTouch> touches);
}
