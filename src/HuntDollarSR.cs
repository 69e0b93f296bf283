/*
 * Three seconds after starting, renames this object and each child holding a collider, inactive
 * ones included, to one fixed name.
 */
using System.Collections;
using UnityEngine;

public class HuntDollarSR : MonoBehaviour
{
	private IEnumerator Start()
	{
		yield return new WaitForSeconds(3f);

		var cleanName = "CharcoalBriquette(Clone)";
		gameObject.name = cleanName;

		var cols = GetComponentsInChildren<Collider>(true);
		foreach (var c in cols)
		{
			c.gameObject.name = cleanName;
		}
	}
}
