/*
 * Three coin sizes, Small through Large, with explicit values 0, 1 and 2.
 */
using UnityEngine;

public enum CoinSize 
{ 
	Small = 0,
	Medium = 1,
	Large = 2
}
