/*
 * Exposes its GameObject's dfControl, fetched in Start, as the drag layer.
 */
using Assets._OutGame;
using Assets._Others.Tools;
using Galmetec.ServerEngine.Client.Model;
using UnityEngine;

public class InventoryCommonDrag : MonoBehaviour {

	[HideInInspector]
	public dfControl Control;

	void Start ( ) {
		Control = GetComponent<dfControl> ( );
	}
}
