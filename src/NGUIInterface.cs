/*
 * Carries serializable string and int parameters that handlers read from pressed objects.
 */
using System;
using UnityEngine;

public class NGUIInterface : MonoBehaviour {
	[System.Serializable]
	public class NGUIInterfaceParams {
		public string stringParam;
		public int intParam;
	}
	
	public NGUIInterfaceParams guiParams;
}
