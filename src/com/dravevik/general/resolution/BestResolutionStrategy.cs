/*
 * Chooses whether a pick is nearest the target or largest fitting.
 */
using UnityEngine;

namespace com.dravevik.general.resolution
{
	public enum BestResolutionStrategy
	{
		CLOSEST,
		HIGHEST
	}
}
