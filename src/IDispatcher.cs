/*
 * Declares an event dispatcher contract: listeners, either parameterless or CEvent-receiving, are
 * added and removed by string name or integer ID, and events fire through two matching overload
 * sets, dispatchEvent and dispatch, each with or without a data object, while clearEvents takes no
 * arguments.
 */
using UnityEngine;

public interface IDispatcher
{
	void addEventListener(string eventName, EventHandlerFunction handler);
	void addEventListener( int eventID, EventHandlerFunction handler );
	void addEventListener(string eventName, DataEventHandlerFunction handler);
	void addEventListener( int eventID, DataEventHandlerFunction handler );	
	void removeEventListener(string eventName, EventHandlerFunction handler);
	void removeEventListener(int eventID, EventHandlerFunction handler);
	void removeEventListener(string eventName, DataEventHandlerFunction handler);
	void removeEventListener( int eventID, DataEventHandlerFunction handler );
	
	void dispatchEvent(int eventID);
	void dispatchEvent(int eventID, object data);
	void dispatchEvent(string eventName);
	void dispatchEvent(string eventName, object data);
	
	void dispatch(int eventID);
	void dispatch(int eventID, object data);
	void dispatch(string eventName);
	void dispatch(string eventName, object data);
	
	void clearEvents();
}
