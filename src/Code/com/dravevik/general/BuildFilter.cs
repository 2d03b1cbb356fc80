/*
 * Decides on Awake whether its GameObject belongs in this build by combining lists of game,
 * hardware, platform and store rules, then destroys or disables the object when it does not.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Code.com.dravevik.general
{
	public class BuildFilter : MonoBehaviour
	{
		public AndOr andOr;
		public List<GameFilterSetup> gameTypeFilters;
		public List<HardwareFilterSetup> hardwareTypeFilters;
		public List<PlatformFilterSetup> platformTypeFilters;
		public List<StoreFilterSetup> storeTypeFilters;
		/// <summary>
		/// When false, an excluded object is only deactivated and stays in the scene.
		/// </summary>
		public bool destroyInPlayMode = true;
		
		public void Awake() {
			if (!ShouldInclude()) {
				if (destroyInPlayMode)
				{
					Destroy(gameObject);
				}
				else
				{
					gameObject.SetActive(false);
				}
			}
		}

		/// <summary>
		/// Lists are checked in order game, hardware, platform, store, stopping early. AND returns
		/// false at the first failing rule and true if none fail, including when all lists are
		/// empty. OR returns true at the first passing rule and false otherwise, so empty lists
		/// exclude. Example: OR with a hardware DESKTOP rule set to include returns true before any
		/// platform rule is evaluated.
		/// </summary>
		public bool ShouldInclude()
		{
			for (int i = 0; i < gameTypeFilters.Count; i++) {
				bool result = gameTypeFilters[i].ShouldInclude();
				
				if (andOr == AndOr.OR && result)
				{
					return true;
				}
				else if (andOr == AndOr.AND && !result)
				{
					return false;
				}
			}
			
			for (int i = 0; i < hardwareTypeFilters.Count; i++) {
				bool result = hardwareTypeFilters[i].ShouldInclude();
				
				if (andOr == AndOr.OR && result)
				{
					return true;
				}
				else if (andOr == AndOr.AND && !result)
				{
					return false;
				}
			}
			
			for (int i = 0; i < platformTypeFilters.Count; i++) {
				bool result = platformTypeFilters[i].ShouldInclude();
				
				if (andOr == AndOr.OR && result)
				{
					return true;
				}
				else if (andOr == AndOr.AND && !result)
				{
					return false;
				}
			}
			
			for (int i = 0; i < storeTypeFilters.Count; i++) {
				bool result = storeTypeFilters[i].ShouldInclude();
				
				if (andOr == AndOr.OR && result)
				{
					return true;
				}
				else if (andOr == AndOr.AND && !result)
				{
					return false;
				}
			}

			if (andOr == AndOr.AND)
			{
				return true;
			}

			return false;
		}
	}
}
