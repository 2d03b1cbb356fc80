/*
 * Holds an editable list of PlayMaker global variable names, each with an include flag.
 * GrabGlobals fills the list from the current globals when it is empty. When the list count
 * differs from the global count, it adds only the globals not yet listed. In both cases it then
 * sorts the list by name, ignoring case. IsIncluded looks up a single name and returns false for
 * names not in the list.
 */
using System;
using System.Collections.Generic;
using HutongGames.PlayMaker;
using UnityEngine;


namespace com.dravevik.playmaker
{
[Serializable]
public class GlobalVarSetting
{

	public string		name;
	public VariableType	type;
	public bool			include;

	/// <summary>
	/// Two settings are equal when name and type match, whatever their include flags. The Contains
	/// call in GrabGlobals relies on this to skip globals that are already listed.
	/// </summary>
	public override bool Equals(object obj)
	{
		if(obj is GlobalVarSetting)
		{
			GlobalVarSetting comp = obj as GlobalVarSetting;
			return (name == comp.name && type == comp.type);
		}

		return base.Equals(obj);
	}

}

[CreateAssetMenu(fileName = "PMGlobalVarFilter", menuName = "PMGlobalVarFilter")]
public class PMGlobalVarFilter : ScriptableObject
{
	

	public List<GlobalVarSetting> globalVars;

	/// <summary>
	/// Returns the flag of the first entry whose name matches exactly.
	/// </summary>
	public bool IsIncluded(string varName)
	{
		for(int i = 0; i < globalVars.Count; ++i)
		{
			if(globalVars[i].name == varName)
			{
				return globalVars[i].include;
			}
		}
		return false;
	}

	public void GrabGlobalsTrue()
	{
		GrabGlobals(true);
	}

	public void GrabGlobalsFalse()
	{
		GrabGlobals(false);
	}

	public void GrabGlobals(bool value)
	{
		if(globalVars == null || globalVars.Count == 0)
		{
			globalVars = new List<GlobalVarSetting>();
			NamedVariable[] vars = PlayMakerGlobals.Instance.Variables.GetAllNamedVariables();
			foreach(NamedVariable var in vars)
			{
				globalVars.Add(new GlobalVarSetting() {
					name = var.Name,
					type = var.VariableType,
					include = value && var.VariableType != VariableType.GameObject
				});
			}

			globalVars.Sort(CompareVars);
		}
		else
		{

			FsmVariables globalV = PlayMakerGlobals.Instance.Variables;
			// When the counts match, the list is left unchanged. Existing entries keep their
			// flags, and entries for globals that no longer exist are never removed.
			if(globalVars.Count != globalV.Count)
			{
				Debug.LogWarning("Global vars num doesn't equal this list num", this);
				NamedVariable[] vars = globalV.GetAllNamedVariables();
				foreach(NamedVariable var in vars)
				{
					GlobalVarSetting newObj = new GlobalVarSetting() {
						name = var.Name,
						type = var.VariableType,
						include = value && var.VariableType != VariableType.GameObject
					};
					if(!globalVars.Contains(newObj))
					{
						globalVars.Add(newObj);
					}
				}

				globalVars.Sort(CompareVars);
			}
		}
	}

	private int CompareVars(GlobalVarSetting v1, GlobalVarSetting v2)
	{
		if(v1.name == v2.name)
		{
			return 0;
		}

		return string.Compare(v1.name, v2.name, System.StringComparison.InvariantCultureIgnoreCase);
	}

}

}
