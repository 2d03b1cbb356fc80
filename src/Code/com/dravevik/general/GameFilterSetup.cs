/*
 * A game-type rule. No case sets the match result to true, so it is false for every type. The rule
 * returns true only when inBuild is EXCLUDE_FROM.
 */
using System;

namespace Code.com.dravevik.general
{
	[Serializable]
	public class GameFilterSetup : AbstractFilterSetup
	{
		public GameTypeFilter type;
		
		public override bool ShouldInclude() {
			bool result = false;
			switch (type)
			{
				case GameTypeFilter.COLLECTION:
					result = false;
					break;
				case GameTypeFilter.DEMO:
					break;
				case GameTypeFilter.FULL:
					break;
			}

			if (inBuild == OnlyInExcludeFrom.EXCLUDE_FROM)
			{
				return !result;
			}
			
			return result;
		}
	}
}
