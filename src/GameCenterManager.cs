/*
 * Collection scope and board time-span enums; TODAY is 0, ALL_TIME is 2.
 */
using UnityEngine;

public enum GCCollectionType { FRIENDS=0, GLOBAL=1 }
public enum GCBoardTimeSpan { ALL_TIME=2, WEEK=1, TODAY=0 }
