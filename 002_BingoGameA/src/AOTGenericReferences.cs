/*
 * Empty MonoBehaviour whose RefMethods method has no body and does nothing when called.
 */
using UnityEngine;

public class AOTGenericReferences : MonoBehaviour
{
	public void RefMethods()
	{
	}
}
