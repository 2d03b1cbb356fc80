/*
 * A platform rule where only WINDOWS counts as a match. The result is inverted when inBuild is
 * EXCLUDE_FROM. For example, WINDOWS with EXCLUDE_FROM returns false, while MAC with EXCLUDE_FROM
 * returns true.
 */
using System;

namespace Code.com.dravevik.general
{
	[Serializable]
	public class PlatformFilterSetup : AbstractFilterSetup
	{
		public PlatformTypeFilter type;

		public override bool ShouldInclude() {
			bool result = false;
			switch (type)
			{
				case PlatformTypeFilter.WINDOWS:
					result = true;
					break;
				case PlatformTypeFilter.MAC:
					break;
				case PlatformTypeFilter.PLAYSTATION:
					break;
				case PlatformTypeFilter.SWITCH:
					break;
				case PlatformTypeFilter.XBOX:
					break;
				case PlatformTypeFilter.IOS:
					break;
				case PlatformTypeFilter.ANDROID:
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
