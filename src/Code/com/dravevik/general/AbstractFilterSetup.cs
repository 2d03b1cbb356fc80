/*
 * Base for one build filter rule; subclasses decide inclusion, honoring inBuild.
 */
using UnityEngine;

namespace Code.com.dravevik.general
{
	public abstract class AbstractFilterSetup
	{
		public OnlyInExcludeFrom inBuild;
		public abstract bool ShouldInclude();
	}
}
