/*
 * Challenge kinds with explicit values; None is 2, after both score goals.
 */
using UnityEngine;

public enum ChallengeType {
	ReachScore = 0,
	ReachScoreInTime = 1,
	None = 2
}
