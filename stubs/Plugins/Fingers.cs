// Stands in for Fingers (DigitalRubyShared): gesture recognizers registered with FingersScript; gestures are raised by the host or tests through Simulate/Tap.
using System.Collections.Generic;
using UnityEngine;

namespace DigitalRubyShared
{
    public class GestureTouch
    {
    }

    public class GestureRecognizer
    {
        public event GestureRecognizerUpdated Updated;

        public GestureRecognizerState State { get; private set; }
        public float FocusX { get; private set; }
        public float FocusY { get; private set; }
        public float VelocityX { get; private set; }
        public float VelocityY { get; private set; }
        public GestureRecognizer RequireGestureRecognizerToFail { get; set; }

        // Stand-in driver: puts the gesture in `state` with these values and raises Updated.
        public void Simulate(GestureRecognizerState state, float focusX = 0f, float focusY = 0f, float velocityX = 0f, float velocityY = 0f)
        {
            State = state;
            FocusX = focusX;
            FocusY = focusY;
            VelocityX = velocityX;
            VelocityY = velocityY;
            Updated?.Invoke(this, new List<GestureTouch>());
        }

        internal bool Orphaned => Updated != null && Updated.Target is Object o && o == null;
    }

    public class TapGestureRecognizer : GestureRecognizer
    {
        public int NumberOfTapsRequired { get; set; } = 1;
    }

    public class PanGestureRecognizer : GestureRecognizer
    {
    }

    public class ScaleGestureRecognizer : GestureRecognizer
    {
        public float ScaleMultiplier { get; internal set; } = 1f;
    }

    public class FingersScript : MonoBehaviour
    {
        static FingersScript instance;
        readonly List<GestureRecognizer> gestures = new List<GestureRecognizer>();

        public static FingersScript Instance
        {
            get
            {
                if (instance == null)
                {
                    var go = new GameObject("FingersScript");
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<FingersScript>();
                }
                return instance;
            }
        }

        public bool AddGesture(GestureRecognizer gesture)
        {
            if (gesture == null || gestures.Contains(gesture))
                return false;
            gestures.Add(gesture);
            return true;
        }

        // Stand-in driver: the gestures of type T whose handlers still live (see GestureRecognizer.Simulate).
        public List<T> Gestures<T>() where T : GestureRecognizer
        {
            gestures.RemoveAll(g => g.Orphaned);
            var list = new List<T>();
            foreach (var g in gestures)
                if (g is T t)
                    list.Add(t);
            return list;
        }

        // Stand-in driver: a tap of `taps` taps at screen point (x, y) ends each tap recognizer that wants that many taps.
        public void Tap(float x, float y, int taps = 1)
        {
            foreach (var g in Gestures<TapGestureRecognizer>())
                if (g.NumberOfTapsRequired == taps)
                    g.Simulate(GestureRecognizerState.Ended, x, y);
        }

        // Stand-in driver: a pan with this velocity (pixels/s): Began, Executing, then Ended.
        public void Pan(float x, float y, float velocityX, float velocityY)
        {
            foreach (var g in Gestures<PanGestureRecognizer>())
                foreach (var state in new[] { GestureRecognizerState.Began, GestureRecognizerState.Executing, GestureRecognizerState.Ended })
                    g.Simulate(state, x, y, velocityX, velocityY);
        }

        // Stand-in driver: one Executing step of a pinch with this scale multiplier.
        public void Scale(float x, float y, float scaleMultiplier)
        {
            foreach (var g in Gestures<ScaleGestureRecognizer>())
            {
                g.ScaleMultiplier = scaleMultiplier;
                g.Simulate(GestureRecognizerState.Executing, x, y);
            }
        }
    }
}
