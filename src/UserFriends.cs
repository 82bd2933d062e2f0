/*
 * Unity component holding one friend's user id, name, refer value, coordinates and city, each
 * behind an unchecked get/set property.
 */
using UnityEngine;

public class UserFriends : MonoBehaviour {

	private int user_id = 0;
	private string name = "NULL";
	private string refer = "NULL";
	private Vector3 coords = Vector3.zero;
	/// <summary>
	/// Unlike name and refer, city has no initializer, so it reads as null until it is set.
	/// </summary>
	private string city;

	public int User_ID {
		get { return this.user_id; }
		set { this.user_id = value; }
	}

	public string Name {
		get { return this.name; }
		set { this.name = value; }
	}

	public string Refer {
		get { return this.refer; }
		set { this.refer = value; }
	}

	public Vector3 Coords {
		get { return this.coords; }
		set { this.coords = value; }
	}

	public string City {
		get { return this.city; }
		set { this.city = value; }
	}

}
