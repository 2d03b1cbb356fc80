/*
 * Empty component whose attributes make Unity add a MeshFilter and MeshRenderer.
 */
using UnityEngine;

namespace com.dravevik.general.utils
{
	[RequireComponent(typeof(MeshFilter))]
	[RequireComponent(typeof(MeshRenderer))]
	public class MeshUnifier : MonoBehaviour {}
}
