/*
 * Empty MonoBehaviour with only a parameterless constructor and no behaviour.
 */
using UnityEngine;
namespace UnityEditor.Progress
{
	public class LoginProgress : MonoBehaviour
	{
		public LoginProgress()
		{
		}
	}
}
