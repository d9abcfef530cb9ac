/*
 * Listener signatures: a parameterless callback and one receiving a CEvent argument.
 */
using UnityEngine;

public delegate void EventHandlerFunction();
public delegate void DataEventHandlerFunction(CEvent e);
