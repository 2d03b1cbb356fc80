/*
 * A hardware rule where only DESKTOP counts as a match. EXCLUDE_FROM inverts the outcome, so
 * MOBILE with EXCLUDE_FROM returns true.
 */
using System;

namespace Code.com.dravevik.general
{
	[Serializable]
	public class HardwareFilterSetup : AbstractFilterSetup
	{
		public HardwareTypeFilter type;
		
		public override bool ShouldInclude() {
			bool result = false;
			switch (type)
			{
				case HardwareTypeFilter.DESKTOP:
					result = true;
					break;
				case HardwareTypeFilter.CONSOLE:
					break;
				case HardwareTypeFilter.MOBILE:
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
