/*
 * An empty ScriptableObject type whose parameterless constructor does nothing.
 */
using UnityEngine;

namespace InControl
{
	public class ICadePluginPath: ScriptableObject
	{
		public ICadePluginPath()
		{
		}
	}
}
