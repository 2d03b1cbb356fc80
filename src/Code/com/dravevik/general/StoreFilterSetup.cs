/*
 * A store rule where only STEAM counts as a match, with EXCLUDE_FROM inverting the result.
 */
using System;

namespace Code.com.dravevik.general
{
	[Serializable]
	public class StoreFilterSetup : AbstractFilterSetup
	{
		public StoreTypeFilter type;
		
		public override bool ShouldInclude() {
			bool result = false;
			switch (type)
			{	
				case StoreTypeFilter.STEAM:
					result = true;
					break;
				case StoreTypeFilter.EPIC:
					break;
				case StoreTypeFilter.GOG:
					break;
				case StoreTypeFilter.ITCH:
					break;
				// Unlike the other rule types, an enum value with no case here throws instead of
				// counting as no match.
				default:
					throw new ArgumentOutOfRangeException();
			}
			
			if (inBuild == OnlyInExcludeFrom.EXCLUDE_FROM)
			{
				return !result;
			}

			return result;
		}
	}
}
