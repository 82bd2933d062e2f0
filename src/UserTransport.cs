/*
 * Unity component describing one transport record: id, name, two Vector3 points, start and end
 * times, a per-mile cost and an Events integer, all behind unchecked properties.
 */
using UnityEngine;
using System;

public class UserTransport : MonoBehaviour {

	private int id = 0;
	private string name = "NULL";
	/// <summary>
	/// The class derives nothing from these values, so any distance, duration or total cost must be
	/// computed by the caller from these fields.
	/// </summary>
	private Vector3 locateA;
	private Vector3 locateB;
	private DateTime start_time;
	private DateTime end_time;
	private int cost_per_mile = 0;
	private int events = 0;

	public int ID {
		get { return this.id; }
		set { this.id = value; }
	}

	public string Name {
		get { return this.name; }
		set { this.name = value; }
	}

	public Vector3 LocateA {
		get { return this.locateA; }
		set { this.locateA = value; }
	}

	public Vector3 LocateB {
		get { return this.locateB; }
		set { this.locateB = value; }
	}

	public DateTime Start_Time {
		get { return this.start_time; }
		set { this.start_time = value; }
	}

	public DateTime End_Time {
		get { return this.end_time; }
		set { this.end_time = value; }
	}

	public int Cost_Per_Mile {
		get { return this.cost_per_mile; }
		set { this.cost_per_mile = value; }
	}

	public int Events {
		get { return this.events; }
		set { this.events = value; }
	}

}
