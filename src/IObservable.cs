/*
 * Observer pattern contracts: a subject registers, removes and notifies observers, and each
 * observer exposes UpdateObserver.
 */
using UnityEngine;
using UnityEngine.UI;

public interface IObservable
{
	void AddObserver(IObserver o);

	void RemoveObserver(IObserver o);

	void NotifyObservers();
}

public interface IObserver
{
	void UpdateObserver();
}
