/*
 * Five dialog outcomes, from plain YES and NO to RATED, REMIND and DECLINED.
 */
using UnityEngine;

public enum IOSDialogResult
{
	YES,
	NO,
	RATED, 
	REMIND, 
	DECLINED
}
