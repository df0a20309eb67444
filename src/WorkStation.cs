using System.Linq;
using UnityEngine;

/// <summary>
/// A place where workers serve, such as a siege engine.
/// </summary>
public class WorkStation : MonoBehaviour
{
	/// <summary>
	/// Living workers assigned to this station.
	/// </summary>
	public int NumberOfWorkers
	{
		get { return FindObjectsOfType<Worker>().Count(w => w.workStation == this && w.Inited && w.IsAlive); }
	}
}
