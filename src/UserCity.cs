/*
 * Unity component that stores one city's id, name, coordinates and mission count through unchecked
 * get/set properties.
 */
using UnityEngine;

public class UserCity : MonoBehaviour {

	private int id = 0;
	/// <summary>
	/// Until it is set, the name reads as the literal text NULL, not as a null reference.
	/// </summary>
	private string name = "NULL";
	private Vector3 coords = Vector3.zero;
	private int missions_count = 0;

	public int ID {
		get { return this.id; }
		set { this.id = value; }
	}

	public string Name {
		get { return this.name; }
		set { this.name = value; }
	}

	public Vector3 Coords {
		get { return this.coords; }
		set { this.coords = value; }
	}

	public int Missions_Count {
		get { return this.missions_count; }
		set { this.missions_count = value; }
	}

}
