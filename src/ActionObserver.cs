using System;

/// <summary>
/// Typed notification: listeners subscribe to OnNotify and NotifyListeners passes them the data.
/// </summary>
public class ActionObserver<T>
{
    public event Action<T> OnNotify;

    public void NotifyListeners(T data)
    {
        OnNotify?.Invoke(data);
    }
}
